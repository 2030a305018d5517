/*
 * Holds editor toggles for drawing debug gizmos. Because it also runs in edit mode, it registers
 * itself as the singleton on enable when none exists. ShowGizmos returns false when no instance
 * exists or the master toggle is off.
 */
using ELLEDEX;
using UnityEngine;

namespace CU.Manager
{
    [ExecuteInEditMode]
    public class GizmosMapManager : Singleton<GizmosMapManager>
    {
        public bool showGizmos = true;
        public bool showFishZones = true;
        public bool showCameraSizes = true;
        public bool showAnimationTriggers = true;
        public bool showBezierPaths = true;
        public bool showBubbleZones = true;
        private void OnEnable()
        {
            if(Instance == null)
                Init(null);

        }

        public static bool ShowGizmos()
        {
            return Instance != null && Instance.showGizmos;
        }
    }



}
