// Stand-in for UnityEngine.Networking's download handlers: the body of a finished request as bytes, text, or a
// Texture2D decoded with Texture2D.LoadImage.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        byte[] m_Data;

        public byte[] data { get { return m_Data; } }

        public string text
        {
            get
            {
                if (m_Data == null)
                {
                    return null;
                }
                int bom = m_Data.Length >= 3 && m_Data[0] == 0xEF && m_Data[1] == 0xBB && m_Data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Data, bom, m_Data.Length - bom);
            }
        }

        internal virtual void Receive(byte[] body)
        {
            m_Data = body;
        }

        /// <summary>
        /// This releases nothing here; in Unity it frees the handler's native buffer.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool m_Readable;
        Texture2D m_Texture;

        public DownloadHandlerTexture() : this(true)
        {
        }

        public DownloadHandlerTexture(bool readable)
        {
            m_Readable = readable;
        }

        /// <summary>The decoded image (null until the request is done, or when it brought no data).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && data != null && data.Length > 0)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.LoadImage(data, !m_Readable);
                }
                return m_Texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!www.isDone)
            {
                throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            }
            DownloadHandlerTexture handler = www.downloadHandler as DownloadHandlerTexture;
            if (handler == null)
            {
                throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture");
            }
            return handler.texture;
        }
    }
}
