// Stand-in for Silverlight's System.Windows.Browser.HttpUtility, which UriBuddy's ToQueryString
// calls; it hands on to the framework's URL encoder.
namespace System.Windows.Browser
{
    public static class HttpUtility
    {
        public static string UrlEncode(string value)
        {
            return System.Net.WebUtility.UrlEncode(value);
        }
    }
}
