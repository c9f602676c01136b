// Stand-in for Unity's UnityEngine.WWW and WWWForm (headless): WWW wraps a real UnityWebRequest; WWWForm builds form bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = "----------" + Guid.NewGuid().ToString("N").Substring(0, 20);
        private bool m_Multipart;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
            m_FileNames.Add(null);
            // The charset is always given as utf-8, even when another encoding is passed; Unity
            // names the passed encoding here.
            m_Types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_Multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(m_Fields[i].Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(m_Fields[i].Value)));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        StringBuilder head = new StringBuilder();
                        head.Append("--").Append(m_Boundary).Append("\r\n");
                        head.Append("Content-Disposition: form-data; name=\"").Append(m_Fields[i].Key).Append('"');
                        if (m_FileNames[i] != null) head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                        head.Append("\r\nContent-Type: ").Append(m_Types[i]).Append("\r\n\r\n");
                        byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
                        ms.Write(hb, 0, hb.Length);
                        ms.Write(m_Fields[i].Value, 0, m_Fields[i].Value.Length);
                        ms.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                    ms.Write(end, 0, end.Length);
                    return ms.ToArray();
                }
            }
        }
    }

    [Obsolete("Use UnityWebRequest.")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public WWW(string url, WWWForm form)
        {
            m_Request = UnityWebRequest.Post(url, form);
            m_Request.SendWebRequest();
        }

        public WWW(string url, byte[] postData)
        {
            m_Request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            m_Request.SendWebRequest();
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
            foreach (KeyValuePair<string, string> h in headers) m_Request.SetRequestHeader(h.Key, h.Value);
            m_Request.SendWebRequest();
        }

        public string url => m_Request.url;
        public bool isDone => m_Request.isDone;
        public float progress => m_Request.downloadProgress < 0f ? 0f : m_Request.downloadProgress;
        public override bool keepWaiting => !m_Request.isDone;

        public string error
        {
            get
            {
                if (!m_Request.isDone) return null;
                return m_Request.result == UnityWebRequest.Result.Success ? null : m_Request.error;
            }
        }

        public byte[] bytes => m_Request.isDone ? m_Request.downloadHandler?.data ?? new byte[0] : new byte[0];
        public string text => m_Request.isDone ? m_Request.downloadHandler?.text ?? "" : "";

        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                // Only the image size is read. The new texture does not hold the downloaded
                // pixels, unlike Unity, which decodes the image into the texture.
                return ImageSize.TryRead(b, out int w, out int h) ? new Texture2D(w, h) : new Texture2D(8, 8);
            }
        }

        public Dictionary<string, string> responseHeaders => m_Request.GetResponseHeaders() ?? new Dictionary<string, string>();

        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);

        public void Dispose() => m_Request.Dispose();
    }
}
