// Stand-in for UnityEngine.Networking's UnityWebRequest: only what PanelMenuCtrl's version check (loadVersion, which
// nothing calls) is compiled against. It makes no request.
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; }
    }

    public class UnityWebRequest
    {
        public DownloadHandler downloadHandler { get; }
        public long responseCode { get; }
        public string error { get; }
        public bool isError { get; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(); }

        public AsyncOperation Send() { throw new NotSupportedException("The engine stand-in makes no web requests."); }
    }
}
