// Stand-in for Unity's legacy WWW (namespace UnityEngine): a GET made at construction through the UnityWebRequest
// stand-in (so the same rules for http(s), file:// and plain paths); yieldable in a coroutine until done.
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public override bool keepWaiting
        {
            get { return !m_Request.isDone; }
        }

        public string url { get { return m_Request.url; } }

        /// <summary>Null when the request succeeded; otherwise why it failed ("404 Not Found" for an HTTP error).</summary>
        public string error
        {
            get
            {
                if (!m_Request.isDone || (!m_Request.isNetworkError && !m_Request.isHttpError))
                {
                    return null;
                }
                return m_Request.isNetworkError ? m_Request.error : m_Request.responseCode + " " + m_Request.m_Reason;
            }
        }

        public byte[] bytes
        {
            get { return m_Request.downloadHandler.data ?? new byte[0]; }
        }

        public string text
        {
            get { return m_Request.isDone ? m_Request.downloadHandler.text : ""; }
        }

        /// <summary>A new texture holding the downloaded image, at each call.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return new Dictionary<string, string>(m_Request.ResponseHeaders); }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public void Dispose()
        {
            m_Request.Dispose();
        }
    }
}
