/*
 * Builds the root folders for local data: in the editor under a DataTest folder inside the
 * project's Assets folder, on devices under persistentDataPath, each ending in a slash so callers
 * can append file names.
 */
using UnityEngine;

namespace JALRITO.Constants
{
    public static class LocalUrls
    {
        public static string PersistentErasableDataPath
        {
            get
            {
                if (Application.isEditor) return Application.dataPath + "/DataTest/Client/";

                return Application.persistentDataPath + "/Client/";
            }
        }
        public static string PersistentDataPath
        {
            get
            {
                if (Application.isEditor) return Application.dataPath + "/DataTest/Data/";

                return Application.persistentDataPath + "/Data/";
            }
        }
    }
}
