/*
 * Turns string key/value pairs into a URL query string and puts that string into a new Uri. Each
 * pair becomes "key=value", with the key and value URL-encoded as the option flags ask, and the
 * pairs are joined with a separator. ParameterDictionary and the Uri helpers use the default
 * settings, which encode both keys and values and join with "&".
 */
namespace CytaTor.UriBuddy
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Browser;
	
	
	public class ParameterDictionary : Dictionary<string, string>
	{
		public ParameterDictionary()
		{
		}
		
		public ParameterDictionary(IDictionary<string, string> parameters)
		    : base(parameters)
		{
		}
		
		/// <summary>
		/// Replaces any query already on baseUri with this dictionary's encoded pairs, in the
		/// dictionary's enumeration order.
		/// </summary>
		public Uri CreateUri(Uri baseUri)
		{
			return new UriBuilder(baseUri) { Query = this.ToQueryString() }.Uri;
		}
		public Uri CreateUri(Uri baseUri, string relativePath)
		{
			if (relativePath == null) {
				throw new ArgumentNullException("relativePath", "The relativePath cannot be null");
			}
			
			// The path replaces baseUri's whole path; it is not resolved against the old path as
			// AppendPath does.
			return new UriBuilder(baseUri) { Path = relativePath, Query = this.ToQueryString() }.Uri;
		}
		
		public override string ToString()
		{
			return this.ToQueryString();
		}
	}
	
	[Flags()]
	public enum UrlEncoderOptions
	{
		None = 0x01,
		
		EncodeKeys = 0x02,
		
		EncodeValues = 0x04,
	}
	
	public static class UrlEncoderOptionsExtensions
	{
		/// <summary>
		/// Returns true only when every bit of testFlag is set in options, so testing a combined
		/// flag needs all of its bits.
		/// </summary>
		public static bool IsSet(this UrlEncoderOptions options, UrlEncoderOptions testFlag)
		{
			return (options & testFlag) == testFlag;
		}
	}
	
	public static class UriBuddyExtensions
	{
		public static IEnumerable<string> ToQueryParams<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> list, IFormatProvider provider, Func<TKey, string> keyProjection, Func<TValue, string> valueProjection)
		{
			return from pair in list
					select String.Format(provider, "{0}={1}", keyProjection(pair.Key), valueProjection(pair.Value));
		}
		
		public static string ToQueryString(this IEnumerable<KeyValuePair<string, string>> list, string seperator, UrlEncoderOptions options, IFormatProvider provider)
		{
			var queryParams = list.ToQueryParams(
				provider,
				s => (options.IsSet(UrlEncoderOptions.EncodeKeys) ? HttpUtility.UrlEncode(s) : s),
				s => (options.IsSet(UrlEncoderOptions.EncodeValues) ? HttpUtility.UrlEncode(s) : s));
			
			// Aggregate without a seed throws on an empty sequence, so this check makes no pairs
			// give an empty string. For example, pairs a=1 and b=2 with "&" give "a=1&b=2".
			if (!queryParams.Any()) {
				return string.Empty;
			}
			
			return queryParams.Aggregate((query, param) => query + seperator + param);
		}
		
		public static string ToQueryString(this IEnumerable<KeyValuePair<string, string>> list, string seperator, UrlEncoderOptions options)
		{
			return list.ToQueryString(seperator, options, CultureInfo.InvariantCulture);
		}

		public static string ToQueryString(this IEnumerable<KeyValuePair<string, string>> list)
		{
			return list.ToQueryString("&", UrlEncoderOptions.EncodeKeys | UrlEncoderOptions.EncodeValues, CultureInfo.InvariantCulture);
		}
		
		public static void BuildQueryString(this UriBuilder builder, IDictionary<string, string> list)
		{
			builder.Query = list.ToQueryString("&", UrlEncoderOptions.EncodeKeys | UrlEncoderOptions.EncodeValues);
		}
		
		/// <summary>
		/// Sets the query from queryValues, replacing any query baseUri already had.
		/// </summary>
		public static Uri AppendQueryValues(this Uri baseUri, IDictionary<string, string> queryValues)
		{
			var builder = new UriBuilder(baseUri);
			builder.BuildQueryString(queryValues);
			return builder.Uri;
		}

		public static Uri AppendQueryString(this Uri baseUri, string queryString)
		{
			return new UriBuilder(baseUri) { Query = queryString }.Uri;
		}
		
		public static Uri AppendPath(this Uri baseUri, string relativePath)
		{
			Uri append = null;
			// Resolves relativePath against baseUri by standard URI resolution. If that fails,
			// baseUri is returned unchanged.
			if (Uri.TryCreate(baseUri, relativePath, out append)) {
				return append;
			}
			
			return baseUri;
		}
	}
}
