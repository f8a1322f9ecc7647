// Stand-in for the Unity engine: WWWForm, url-encoded fields or multipart/form-data with files.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_MimeTypes = new List<string>();
        private readonly string m_Boundary = "----WWWFormBoundary" + System.Guid.NewGuid().ToString("N");
        /// <summary>
        /// Nothing in this stub sets this flag because it has no AddBinaryData, which is Unity's
        /// way of adding files. So headers and data both take the url-encoded branch.
        /// </summary>
        private bool m_ContainsFiles;

        /// <summary>
        /// Unity also has an AddField overload that takes an int value, which this stub lacks.
        /// </summary>
        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? string.Empty));
            m_FileNames.Add(null);
            m_MimeTypes.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = m_ContainsFiles
                    ? "multipart/form-data; boundary=\"" + m_Boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get { return m_ContainsFiles ? Multipart() : UrlEncoded(); }
        }

        private byte[] UrlEncoded()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < m_Names.Count; i++)
            {
                if (i > 0)
                {
                    text.Append('&');
                }
                text.Append(WebUtility.UrlEncode(m_Names[i])).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(m_Values[i])));
            }
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        private byte[] Multipart()
        {
            MemoryStream stream = new MemoryStream();
            for (int i = 0; i < m_Names.Count; i++)
            {
                StringBuilder head = new StringBuilder();
                head.Append("--").Append(m_Boundary).Append("\r\n");
                head.Append("Content-Disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
                if (m_FileNames[i] != null)
                {
                    head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                }
                head.Append("\r\nContent-Type: ").Append(m_MimeTypes[i]).Append("\r\n\r\n");
                byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(m_Values[i], 0, m_Values[i].Length);
                stream.Write(new byte[] { 13, 10 }, 0, 2);
            }
            byte[] tail = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
            stream.Write(tail, 0, tail.Length);
            return stream.ToArray();
        }
    }
}
