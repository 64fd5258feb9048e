// Stand-in of the Unity engine (UnityEngine.WWW, WWWForm): real HTTP through System.Net.Http, started on a background task; file:// URLs read the file; LoadFromCacheOrDownload goes through Caching.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The request starts in the constructor and isDone turns true on whatever thread it finishes. error is null on success,
    /// else the failure's message or "&lt;status&gt; &lt;reason&gt;" for a status of 400 and up (the body is kept then too).
    /// responseHeaders has upper-cased names and the status line under "STATUS", as Unity 4 gives them.
    /// </summary>
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            UseCookies = false,
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.All
        });

        readonly string m_Url;
        volatile bool m_IsDone;
        string m_Error;
        byte[] m_Bytes = new byte[0];
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        CancellationTokenSource m_Cancel;
        AssetBundle m_AssetBundle;
        /// <summary>The version to keep the download under in the Caching, -1 for none.</summary>
        int m_CacheVersion = -1;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        /// <summary>A POST of postData (form-urlencoded unless the headers name a Content-Type); a GET when postData is null.</summary>
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, headers, -1) { }

        WWW(string url, byte[] postData, Hashtable headers, int cacheVersion)
        {
            m_Url = url;
            m_CacheVersion = cacheVersion;
            if (cacheVersion >= 0 && Caching.IsVersionCached(url, cacheVersion))
            {
                ReadFile(Caching.FilePath(url, cacheVersion));
                return;
            }
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(null);
                return;
            }
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                bool contentType = false;
                if (headers != null)
                {
                    foreach (DictionaryEntry h in headers)
                    {
                        string name = h.Key.ToString(), value = h.Value == null ? string.Empty : h.Value.ToString();
                        if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                        if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            contentType = true;
                            if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(name, value);
                        }
                        else request.Headers.TryAddWithoutValidation(name, value);
                    }
                }
                if (request.Content != null && !contentType)
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            catch (Exception e)
            {
                Finish(e.Message);
                return;
            }
            m_Cancel = new CancellationTokenSource();
            CancellationToken token = m_Cancel.Token;
            Task.Run(delegate { return Send(request, token); });
        }

        async Task Send(HttpRequestMessage request, CancellationToken token)
        {
            string error = null;
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    int status = (int)response.StatusCode;
                    headers["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + status + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_ResponseHeaders = headers;
                    m_Bytes = body;
                    if (status >= 400) error = status + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                error = "WWW request aborted";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                request.Dispose();
            }
            Finish(error);
        }

        /// <summary>Reads path, or the file:// URL's file when path is null.</summary>
        void ReadFile(string path)
        {
            try
            {
                if (path == null) path = new Uri(m_Url).LocalPath;
            }
            catch (Exception e)
            {
                Finish(e.Message);
                return;
            }
            if (!File.Exists(path))
            {
                Finish("Couldn't open file " + path);
                return;
            }
            m_Bytes = File.ReadAllBytes(path);
            Finish(null);
        }

        void Finish(string error)
        {
            if (error == null && m_CacheVersion >= 0 && !Caching.IsVersionCached(m_Url, m_CacheVersion))
            {
                try
                {
                    Caching.Store(m_Url, m_CacheVersion, m_Bytes);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }
            m_Error = error;
            m_IsDone = true;
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Unity reports a fraction between 0 and 1 while the download runs. Here progress stays 0
        /// until the request finishes and then jumps to 1.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }
        public string error { get { return m_IsDone ? m_Error : null; } }
        public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

        /// <summary>The body as UTF-8, without a byte order mark.</summary>
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
        }

        /// <summary>Images are not decoded: a blank texture.</summary>
        public Texture2D texture
        {
            get { return new Texture2D(8, 8); }
        }

        /// <summary>The downloaded bundle (see AssetBundle); its assets are blank placeholders.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_IsDone || m_Error != null) return null;
                if (m_AssetBundle == null)
                {
                    string path = m_Url;
                    int query = path.IndexOfAny(new char[] { '?', '#' });
                    if (query >= 0) path = path.Substring(0, query);
                    m_AssetBundle = new AssetBundle(Path.GetFileNameWithoutExtension(path), m_Bytes);
                }
                return m_AssetBundle;
            }
        }

        /// <summary>Cancels a request still running.</summary>
        public void Dispose()
        {
            if (m_Cancel != null) m_Cancel.Cancel();
        }

        /// <summary>The bundle from the Caching when it holds that version, else a download that the Caching then keeps.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, null, version);
        }

        /// <summary>As Unity escapes: UTF-8 bytes, space as '+', controls, non-ASCII and @&amp;;:&lt;&gt;=?"'/\!#%+$,{}|^[]` as %xx (lower-case hex).</summary>
        public static string EscapeURL(string s)
        {
            return Escape(Encoding.UTF8.GetBytes(s));
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
        const string Hex = "0123456789abcdef";

        internal static string Escape(byte[] input)
        {
            StringBuilder sb = new StringBuilder(input.Length * 2);
            foreach (byte b in input)
            {
                if (b == 32) sb.Append('+');
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(Hex[b >> 4]).Append(Hex[b & 15]);
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
    }

    /// <summary>Fields for a POST: form-urlencoded, or multipart/form-data once binary data is added, laid out as Unity 4 does.</summary>
    public sealed class WWWForm
    {
        static readonly System.Random s_Random = new System.Random(4);

        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary;
        bool m_ContainsFiles;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            char[] boundary = new char[40];
            lock (s_Random)
                for (int i = 0; i < boundary.Length; i++) boundary[i] = chars[s_Random.Next(chars.Length)];
            m_Boundary = new string(boundary);
        }

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, "text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            m_ContainsFiles = true;
            Add(fieldName, contents ?? new byte[0], "file.dat", "application/octet-stream");
        }

        void Add(string name, byte[] value, string fileName, string type)
        {
            m_Names.Add(name);
            m_Values.Add(value);
            m_FileNames.Add(fileName);
            m_Types.Add(type);
        }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                if (!m_ContainsFiles)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) s.WriteByte((byte)'&');
                        Write(s, WWW.Escape(Encoding.UTF8.GetBytes(m_Names[i])) + "=" + WWW.Escape(m_Values[i]));
                    }
                    return s.ToArray();
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    Write(s, "\r\n--" + m_Boundary + "\r\n");
                    Write(s, "Content-Type: " + m_Types[i] + "\r\n");
                    Write(s, "Content-disposition: form-data; name=\"" + m_Names[i] + "\"");
                    if (m_FileNames[i] != null) Write(s, "; filename=\"" + m_FileNames[i] + "\"");
                    Write(s, "\r\n\r\n");
                    s.Write(m_Values[i], 0, m_Values[i].Length);
                }
                Write(s, "\r\n--" + m_Boundary + "--\r\n");
                return s.ToArray();
            }
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
