using System;

namespace CCTV
{
    /// <summary>
    /// One song of the video API's manifest ("musics"); each version is one language's file.
    /// </summary>
    [Serializable]
    public class MusicData
    {
        public int id;
        public string code;
        public bool enabled = true;
        public string[] metadata;
        public MusicVersionData[] music_versions;
    }

    [Serializable]
    public class MusicVersionData
    {
        public string language_code;
        public int id;
        public string original_public_url;
        public string[] metadata;
    }
}
