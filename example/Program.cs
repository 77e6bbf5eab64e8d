/*
 * Turns the first argument into a URL and each later key=value argument into a ParameterDictionary
 * pair, then prints the URI they build. It then fetches JSON from that URL as a dictionary and
 * prints each entry, or prints the error message. The main thread blocks on an event that is
 * passed as the request state and set by whichever callback runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CytaTor.Ajax;
using CytaTor.UriBuddy;

namespace CytaTor.Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- <url> [key=value ...]");
                return;
            }

            var url = new Uri(args[0]);
            var pairs = new ParameterDictionary();
            for (var i = 1; i < args.Length; i++)
            {
                // A count of 2 keeps any later '=' in the value, so "c=1=2" gives key "c" and
                // value "1=2"; a bare "flag" has no second part and gets an empty value.
                var pair = args[i].Split(new[] { '=' }, 2);
                pairs[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
            }
            Console.WriteLine(pairs.CreateUri(url));

            var done = new ManualResetEventSlim();
            new AjaxBuddy().Get<Dictionary<string, object>>(url, pairs,
                (data, state) =>
                {
                    foreach (var item in data) { Console.WriteLine(item.Key + " = " + item.Value); }
                    ((ManualResetEventSlim)state).Set();
                },
                (error, state) =>
                {
                    Console.WriteLine(error.Message);
                    ((ManualResetEventSlim)state).Set();
                },
                done);
            // Both callbacks set this event, so Main waits here until a success or a failure has
            // been printed.
            done.Wait();
        }
    }
}
