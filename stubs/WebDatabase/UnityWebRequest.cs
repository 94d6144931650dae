// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWWForm as the leaderboard client posts its
// queries (engine not rebuilt): no address is dialled; every request is answered in-process by the leaderboard server
// stand-in (LeaderboardServer.cs) when it is sent, and the send operation is done at once.
using System;
using System.Collections.Generic;
using WebDatabaseStandIn;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public string text { get; internal set; } = "";
        /// <summary>
        /// Re-encodes text as UTF-8 on every read; in Unity, data holds the bytes received and text
        /// is decoded from them.
        /// </summary>
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(text);
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        readonly WWWForm m_form;
        bool m_sent;

        public string url { get; set; }
        public string method { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        /// <summary>
        /// Private in this stub; Unity's UnityWebRequest also has public constructors.
        /// </summary>
        UnityWebRequest(string url, string method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            m_form = form;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, kHttpVerbPOST, formData);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_sent) throw new InvalidOperationException("UnityWebRequest has already been sent; each request can only be sent once.");
            m_sent = true;
            var fields = new Dictionary<string, string>();
            if (m_form != null) foreach (var f in m_form.m_fields) fields[f.Key] = f.Value;
            var answer = LeaderboardServer.Answer(url, fields);
            if (answer.code == 0)
            {
                isNetworkError = true;
                error = answer.text;
            }
            else
            {
                responseCode = answer.code;
                downloadHandler.text = answer.text;
                if (answer.code >= 400) error = "HTTP/1.1 " + answer.code + " " + answer.text;
            }
            isDone = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Finish();
            return op;
        }

        /// <summary>
        /// Releases nothing here; Unity's Dispose frees the native request and its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
