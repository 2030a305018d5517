/*
 * Serializable song entry with a title, link and index. The copy constructor duplicates all three
 * fields from another entry.
 */
using System;
using CCTV;

[Serializable]
public class MiniTVMusicElement
{
    public string songTitle;
    public string link;
    public int index;

    public MiniTVMusicElement()
    {
        
    }
    
    public MiniTVMusicElement (MiniTVMusicElement copyFrom)
    {
        songTitle = copyFrom.songTitle;
        link = copyFrom.link;
        index = copyFrom.index;
    }
}
