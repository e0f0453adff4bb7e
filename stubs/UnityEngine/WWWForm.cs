// Stand-in for the Unity engine: WWWForm, form fields for a POST: data is
// application/x-www-form-urlencoded, or multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> names = new List<string>();
        readonly List<byte[]> values = new List<byte[]>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        readonly string boundary = "----form" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            names.Add(fieldName);
            values.Add(e.GetBytes(value ?? ""));
            fileNames.Add(null);
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            names.Add(fieldName);
            values.Add(contents ?? new byte[0]);
            fileNames.Add(fileName ?? fieldName + ".dat");
            types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!multipart)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < names.Count; i++)
                    {
                        if (i > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(names[i])).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(values[i])));
                    }
                    return Encoding.ASCII.GetBytes(sb.ToString());
                }
                MemoryStream ms = new MemoryStream();
                for (int i = 0; i < names.Count; i++)
                {
                    StringBuilder part = new StringBuilder();
                    part.Append("--").Append(boundary).Append("\r\n");
                    part.Append("Content-Disposition: form-data; name=\"").Append(names[i]).Append('"');
                    if (fileNames[i] != null) part.Append("; filename=\"").Append(fileNames[i]).Append('"');
                    part.Append("\r\nContent-Type: ").Append(types[i]).Append("\r\n\r\n");
                    byte[] head = Encoding.UTF8.GetBytes(part.ToString());
                    ms.Write(head, 0, head.Length);
                    ms.Write(values[i], 0, values[i].Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] tail = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
                ms.Write(tail, 0, tail.Length);
                return ms.ToArray();
            }
        }
    }
}
