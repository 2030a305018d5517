/*
 * A ScriptableObject asset holding a session-info object and a list of local file paths, reached
 * through a static Instance that loads lazily. The first read of Instance loads the asset named
 * "LocalData" from Resources. If that asset is missing, Instance stays null and the static helpers
 * do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using ELLEDEX;

namespace CU {
  [CreateAssetMenu(fileName = "LocalData.asset", menuName = "Custom/Underwater Local Data Config", order = 1)]
  public class LocalDataManager : ScriptableObject {
    static LocalDataManager instance;

    [Header("GA Session")]
    public UserSessionInfoUnderwater UserSession = new UserSessionInfoUnderwater();

    [Header("Data Paths")]
    public List<string> LocalFilePaths = new List<string>();

    public static LocalDataManager Instance {
      get {
        // HasInstance is evaluated only for its loading side effect; the branch is empty.
        if (!HasInstance) {
        }

        return instance;
      }
      // Assigning null makes the next read try Resources again.
      set => instance = value;
    }

    private static bool HasInstance {
      get {
        if(instance == null) {
					instance = Resources.Load<LocalDataManager>("LocalData");
				}
				
        return (instance != null);
      }
    }

    public static void ClearLocalPathsStatic() {
      if (Instance) {
        Instance.ClearLocalPaths();
      }
    }

    public void ClearLocalPaths() {
      LocalFilePaths.Clear();
    }

    /// <summary>
    /// Clears DataManager.UserInfo only; PlayerPrefs and LocalFilePaths are left untouched.
    /// </summary>
    public static void ClearUserDataWithoutPlayerPrefsStatic() {
      if (DataManager.UserInfo != null) {
        DataManager.UserInfo.ClearData();
      }
    }
	}
}
