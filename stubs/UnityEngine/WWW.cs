// Stand-in for the Unity engine's WWW and WWWForm: URL form encoding, local file reads at once, and an url-encoded form body; no remote fetches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
    public sealed class WWW
    {
        AudioClip clip;

        public WWW(string url)
        {
            this.url = url;
            // Finished on construction: local files are read at once and other schemes fail with
            // an error, where Unity downloads asynchronously.
            isDone = true;
            bytes = new byte[0];
            string path = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = new Uri(url).LocalPath;
            else if (url.Contains("://"))
            {
                error = "not supported here";
                return;
            }
            if (File.Exists(path))
                bytes = File.ReadAllBytes(path);
            else
                error = "Couldn't open file " + path;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>
        /// Always an empty clip named after the URL; the bytes are never decoded, unlike Unity.
        /// </summary>
        public AudioClip audioClip
        {
            get
            {
                if (clip == null)
                    clip = AudioClip.Create(Path.GetFileNameWithoutExtension(url), 0, 1, 44100, false, false);
                return clip;
            }
        }

        public static string EscapeURL(string s)
        {
            return HttpUtility.UrlEncode(s, Encoding.UTF8);
        }

        public static string UnEscapeURL(string s)
        {
            return HttpUtility.UrlDecode(s, Encoding.UTF8);
        }
    }

    public sealed class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public WWWForm()
        {
            headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/x-www-form-urlencoded";
        }

        public Dictionary<string, string> headers { get; private set; }

        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0)
                body.Append('&');
            body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
        }
    }
}
