// Stand-in for UnityEngine.Networking's UnityWebRequest: a plain HTTP GET that runs beside the frame loop.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string m_Url;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        // Set when the request could not be made or answered at all (an HTTP error status is not one).
        public string error { get; private set; }
        public bool isError { get { return error != null; } }

        UnityWebRequest(string url) { m_Url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        // Starts the request; the operation is done once the reply or the failure is in.
        public AsyncOperation Send()
        {
            Task<string> body = Fetch();
            var op = new AsyncOperation();
            op.m_Step = o =>
            {
                if (!body.IsCompleted) return false;
                if (body.IsFaulted) error = body.Exception.GetBaseException().Message;
                else downloadHandler.text = body.Result;
                o.progress = 1f;
                o.isDone = true;
                return true;
            };
            Host.AddOperation(op);
            return op;
        }

        async Task<string> Fetch()
        {
            using (HttpResponseMessage reply = await s_Client.GetAsync(m_Url))
            {
                responseCode = (long)reply.StatusCode;
                return await reply.Content.ReadAsStringAsync();
            }
        }
    }
}
