/*
 * Fixed names for the drawing feature: the screenshot folder, its path and the three scene names.
 * ScreenshotDataPath points under the project's Data folder in the editor and under persistent
 * data elsewhere, and it ends with a slash.
 */
using ELLEDEX;
using UnityEngine;

namespace CCDRAWING
{
    public static class Constants
    {
        public static class Data
        {
            public static string ScreenshotFolderName { get { return "Screenshot"; } }
            public static string ScreenshotDataPath { get { return Application.isEditor ? Application.dataPath + "/Data/" + ScreenshotFolderName + "/" : Application.persistentDataPath + "/" + ScreenshotFolderName + "/"; } }
        }
        public static class SceneNames
        {
            public const string TitleMenu = "Drawings_Main_Menu";
            public const string SelectionMenu = "Drawings_Selection_Menu";
            public const string Game = "Drawings_Game";
        }
   }
} //namespace
