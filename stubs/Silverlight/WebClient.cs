// Stand-in for Silverlight's WebClient, whose AllowReadStreamBuffering AjaxBuddy sets. Declared in
// the global namespace, it binds ahead of `using System.Net`; the framework's WebClient does the
// request and raises OpenReadCompleted.
public class WebClient : System.Net.WebClient
{
    public new bool AllowReadStreamBuffering { get; set; }
}
