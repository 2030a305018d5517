/*
 * Serializable wrapper carrying an array of MusicData songs.
 */
using System;
using CCTV;
using UnityEngine;

namespace ELRIRIO
{
    [Serializable]
    public class MiniTVMusicDataContainer
    {
        public MusicData[] songs;
    }
}
