using System;

namespace CCTV
{
    /// <summary>
    /// One puzzle of the video API's manifest ("puzzles"); the mini TV reads the list but shows none.
    /// </summary>
    [Serializable]
    public class PuzzleData
    {
        public int id;
        public string code;
        public bool enabled = true;
        public string thumbnail_url;
    }
}
