// Stand-in for the Unity engine: WWW, real HTTP through one HttpClient (file:// read from disk), run on a task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly TimeSpan s_Timeout = TimeSpan.FromSeconds(30);
        private static readonly HttpClient s_Client = CreateClient();
        private static readonly List<Task> s_Pending = new List<Task>();

        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_IsDone;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        /// <summary>A GET, or a POST when there is post data; the request starts at once.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            Task task = Task.Run(() => Run(postData, headers));
            lock (s_Pending)
            {
                s_Pending.Add(task);
            }
        }

        private static HttpClient CreateClient()
        {
            HttpClientHandler handler = new HttpClientHandler();
            // A stand-in server on this machine may use a self-signed certificate.
            handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || request.RequestUri.IsLoopback;
            HttpClient client = new HttpClient(handler);
            client.Timeout = s_Timeout;
            return client;
        }

        private async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(m_Url);
                if (uri.IsFile)
                {
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (request.Content != null && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
                    responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
                    {
                        responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    m_ResponseHeaders = responseHeaders;
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
            finally
            {
                m_IsDone = true;
            }
        }

        /// <summary>Called by the engine loop before a frame: requests under way finish within the frame.</summary>
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (s_Pending)
            {
                tasks = s_Pending.ToArray();
                s_Pending.Clear();
            }
            if (tasks.Length > 0)
            {
                // Unity does not hold up a frame for a download, so a WWW can stay unfinished
                // across frames. Here the frame waits up to 35 seconds (the 30-second client
                // timeout plus 5) for every request begun so far.
                Task.WaitAll(tasks, s_Timeout + TimeSpan.FromSeconds(5));
            }
        }

        public override bool keepWaiting
        {
            get { return !m_IsDone; }
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>
        /// Here progress is only ever 0 or 1, while Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }

        /// <summary>Null when the request succeeded; else the HTTP status or the failure.</summary>
        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return m_IsDone ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get { return m_IsDone ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
        }

        /// <summary>A blank texture: images are not decoded.</summary>
        public Texture2D texture
        {
            // Unity builds this texture from the downloaded image bytes. Here every call returns a
            // new 2 by 2 texture, whatever was downloaded.
            get { return new Texture2D(2, 2); }
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        /// <summary>No cache here: a plain download.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The version argument is ignored, while Unity uses it to decide whether a cached
            // asset bundle can be reused.
            return new WWW(url);
        }
    }
}
