// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW: real HTTP, done when the request is sent.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url, method;
        readonly byte[] body;
        readonly WebHeaderCollection headers = new WebHeaderCollection();
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url, string method, byte[] body) { this.url = url; this.method = method; this.body = body; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, "PUT", Encoding.UTF8.GetBytes(bodyData));
        public void SetRequestHeader(string name, string value) => headers[name] = value;
        /// <summary>
        /// Empty in this stub, unlike Unity, whose Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Unlike Unity, which sends in the background, this stub does the whole HTTP exchange
        /// before returning, and the operation it gives back is already done.
        /// </summary>
        public AsyncOperation SendWebRequest()
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
                req.Proxy = null;
                if (timeout > 0) req.Timeout = req.ReadWriteTimeout = timeout * 1000;
                foreach (string h in headers)
                    if (h == "Content-Type") req.ContentType = headers[h]; else req.Headers[h] = headers[h];
                if (body != null)
                {
                    req.SendChunked = chunkedTransfer;
                    using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (var resp = (HttpWebResponse)req.GetResponse()) Read(resp);
            }
            catch (WebException e) when (e.Response is HttpWebResponse resp)
            {
                Read(resp);
                isHttpError = true;
                error = "HTTP/1.1 " + responseCode + " " + resp.StatusDescription;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        void Read(HttpWebResponse resp)
        {
            responseCode = (long)resp.StatusCode;
            using (var ms = new MemoryStream())
            {
                resp.GetResponseStream().CopyTo(ms);
                downloadHandler.data = ms.ToArray();
            }
        }
    }
}

namespace UnityEngine
{
    public class WWW : AsyncOperation, System.IDisposable
    {
        readonly Networking.UnityWebRequest request;
        /// <summary>
        /// Unlike Unity's WWW, which downloads in the background, this stub finishes the whole
        /// download inside the constructor.
        /// </summary>
        public WWW(string url)
        {
            request = Networking.UnityWebRequest.Get(url);
            request.SendWebRequest();
            isDone = true;
            progress = 1f;
        }
        public void Dispose() => request.Dispose();
        public string error => request.error;
        public string text => request.downloadHandler.text;
        public byte[] bytes => request.downloadHandler.data;
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }
    }
}
