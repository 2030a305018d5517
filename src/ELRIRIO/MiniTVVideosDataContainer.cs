/*
 * Serializable wrapper carrying a VideoSelector array that the controller's setters take from its
 * videos field.
 */
using System;
using CCTV;

namespace ELRIRIO
{
    [Serializable]
    public class MiniTVVideosDataContainer
    {
        public VideoSelector[] videos;
    }
}
