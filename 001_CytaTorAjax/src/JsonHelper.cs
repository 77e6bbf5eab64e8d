/*
 * Extension methods that deserialize JSON with Newtonsoft.Json, from a string or from a stream,
 * typed by a generic argument or by a runtime Type.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace CytaTor.Ajax
{
    public static class JsonHelper
    {
        public static T FromJSON<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T FromJSON<T>(this Stream jsonStream, Type objectType)
        {
            // Disposing the reader also disposes the stream passed in, so the caller cannot reuse
            // it afterwards.
            using (var streamReader = new StreamReader(jsonStream))
            {
                var serializer = new JsonSerializer();
                return (T)serializer.Deserialize(streamReader, objectType);
            }
        }

        public static object FromJSON(this Stream jsonStream, Type resultType)
        {
            using (var streamReader = new StreamReader(jsonStream))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize(streamReader, resultType);
            }
        }
    }
}
