// Stand-in for Unity's audio: AudioClip (length from a WAV file's header; a clip with no readable data lasts a
// nominal second), AudioSource (play state on the audio clock: a clip plays for its length at the source's pitch,
// then stops unless it loops) and AudioListener (volume). Nothing is heard.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        const int kNominalFrequency = 44100;

        int m_Samples = kNominalFrequency;
        int m_Channels = 1;
        int m_Frequency = kNominalFrequency;

        public float length
        {
            get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = Math.Max(1, channels);
            clip.m_Frequency = frequency;
            return clip;
        }

        /// <summary>A clip for a sound file: a WAV's length comes from its header; other formats are not decoded and last a nominal second.</summary>
        internal static AudioClip FromFile(string file)
        {
            AudioClip clip = new AudioClip();
            clip.name = Path.GetFileNameWithoutExtension(file);
            try
            {
                byte[] data = File.ReadAllBytes(file);
                if (data.Length >= 12 && System.Text.Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && System.Text.Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
                {
                    int bits = 16;
                    for (int pos = 12; pos + 8 <= data.Length;)
                    {
                        string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
                        int size = BitConverter.ToInt32(data, pos + 4);
                        if (id == "fmt ")
                        {
                            clip.m_Channels = Math.Max(1, (int)BitConverter.ToInt16(data, pos + 10));
                            clip.m_Frequency = BitConverter.ToInt32(data, pos + 12);
                            bits = Math.Max(8, (int)BitConverter.ToInt16(data, pos + 22));
                        }
                        else if (id == "data")
                        {
                            clip.m_Samples = size / (clip.m_Channels * bits / 8);
                            break;
                        }
                        pos += 8 + size + (size & 1);
                    }
                }
            }
            catch (IOException)
            {
            }
            return clip;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;

        internal static void Reset()
        {
            volume = 1f;
        }

        /// <summary>The audio clock: real (unscaled) time.</summary>
        internal static float Clock
        {
            get { return Time.unscaledTime; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        float m_Pitch = 1f;
        bool m_Loop;
        bool m_Playing;
        bool m_Paused;
        float m_StartClock;
        float m_PausedClock;
        float m_OneShotEnd = float.NegativeInfinity;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;

        float Length
        {
            get { return m_Clip != null && m_Pitch != 0f ? m_Clip.length / Mathf.Abs(m_Pitch) : 0f; }
        }

        /// <summary>Seconds of the audio clock since Play (the pause excluded).</summary>
        float Elapsed
        {
            get { return (m_Paused ? m_PausedClock : AudioListener.Clock) - m_StartClock; }
        }

        public bool isPlaying
        {
            get
            {
                if (m_Paused)
                {
                    return false;
                }
                bool main = m_Playing && m_Clip != null && Elapsed >= 0f && (m_Loop || Elapsed < Length);
                return main || AudioListener.Clock < m_OneShotEnd;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            m_Playing = true;
            m_Paused = false;
            m_StartClock = AudioListener.Clock + delay;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = float.NegativeInfinity;
        }
    }
}
