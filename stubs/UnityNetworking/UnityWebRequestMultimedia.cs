// Stand-in for UnityEngine.Networking's UnityWebRequestMultimedia.GetAudioClip and DownloadHandlerAudioClip: the
// request is a UnityWebRequest like any other; its clip is AudioClip's reading of the file (a WAV's length from its
// header, other formats a nominal second).
using System.IO;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        OGGVORBIS = 14,
        WAV = 20,
        MPEG = 13
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAudioClip(uri, audioType));
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string m_Uri;
        AudioClip m_Clip;

        public DownloadHandlerAudioClip(string uri, AudioType audioType)
        {
            m_Uri = uri;
        }

        /// <summary>The clip (null until the request brought data).</summary>
        public AudioClip audioClip
        {
            get
            {
                if (m_Clip == null && data != null && data.Length > 0)
                {
                    string file = Path.Combine(Path.GetTempPath(), "audioclip-" + System.Guid.NewGuid().ToString("N") + Path.GetExtension(m_Uri));
                    File.WriteAllBytes(file, data);
                    m_Clip = AudioClip.FromFile(file);
                    File.Delete(file);
                    m_Clip.name = Path.GetFileNameWithoutExtension(m_Uri);
                }
                return m_Clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            DownloadHandlerAudioClip handler = www.downloadHandler as DownloadHandlerAudioClip;
            return handler != null ? handler.audioClip : null;
        }
    }
}
