// Stand-in of Unity's web requests (WWW, WWWForm, UnityWebRequest, DownloadHandlerFile): real HTTP with HttpClient, run in the background; a coroutine yielding one waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    // GET, or POST of the form's fields url-encoded. error is null on a 2xx answer, else the status
    // ("404 Not Found") or the failure's text.
    public class WWW
    {
        internal volatile bool m_Done;
        byte[] m_Body;
        string m_Error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            Http.Send(url, form == null ? "GET" : "POST", form).ContinueWith(t =>
            {
                m_Body = t.Result.body;
                m_Error = t.Result.error;
                m_Done = true;
            });
        }

        public string error { get { return m_Done ? m_Error : null; } }
        public string text { get { return m_Done && m_Body != null ? Encoding.UTF8.GetString(m_Body) : ""; } }
        // Art is not decoded: a blank texture.
        public Texture2D texture { get { return new Texture2D(); } }
    }

    internal static class Http
    {
        static readonly HttpClient client = new HttpClient();

        internal struct Result
        {
            public byte[] body;
            public string error;
            public long code;
            public bool networkError;
        }

        internal static async Task<Result> Send(string url, string method, WWWForm form)
        {
            Result r = new Result();
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    r.body = File.ReadAllBytes(uri.LocalPath);
                    r.code = 200;
                    return r;
                }
                HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), uri);
                if (form != null) req.Content = new FormUrlEncodedContent(form.m_Fields);
                using (HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    r.code = (long)resp.StatusCode;
                    r.body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) r.error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                r.error = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
                r.networkError = true;
            }
            return r;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";

        readonly string m_Url;
        internal volatile bool m_Done;
        string m_Error;
        bool m_NetworkError;
        long m_Code;
        ulong m_Bytes;

        public UnityWebRequest(string url) { m_Url = url; }

        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public Uri uri { get { return new Uri(m_Url); } }
        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Error; } }
        public bool isNetworkError { get { return m_NetworkError; } }
        public bool isHttpError { get { return m_Code >= 400; } }
        /// <summary>
        /// This stays zero until the whole answer has arrived and then becomes the body's full
        /// length, while Unity's count grows as the download runs.
        /// </summary>
        public ulong downloadedBytes { get { return m_Bytes; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Http.Send(m_Url, method, null).ContinueWith(t =>
            {
                Http.Result r = t.Result;
                m_Code = r.code;
                m_Error = r.error;
                m_NetworkError = r.networkError;
                if (r.body != null) m_Bytes = (ulong)r.body.Length;
                if (r.error == null && downloadHandler != null)
                {
                    try { downloadHandler.Receive(r.body); }
                    catch (Exception e) { m_Error = e.Message; }
                }
                m_Done = true;
            });
            return new UnityWebRequestAsyncOperation { m_Request = this };
        }
    }

    public sealed class UnityWebRequestAsyncOperation
    {
        internal UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation() { }
    }

    public abstract class DownloadHandler
    {
        internal abstract void Receive(byte[] data);
    }

    // Writes the body of a successful answer to its file.
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;

        public DownloadHandlerFile(string path) { m_Path = path; }

        /// <summary>
        /// The flag is stored only: this stub writes the file just once, after a successful answer,
        /// whereas in Unity the flag deletes a partly written file when the request fails or is
        /// aborted.
        /// </summary>
        public bool removeFileOnAbort { get; set; }

        internal override void Receive(byte[] data) { File.WriteAllBytes(m_Path, data); }
    }
}
