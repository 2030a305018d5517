using UnityEngine;

namespace CR.Managers
{
    /// <summary>
    /// Saved choices of the Roadworks app: the kind of element its locked panel shows ("vehicle" or
    /// "tool", the A/B key GaManagerRoadworks keeps) and the vehicle given for free.
    /// </summary>
    public class DataRoadworks : Singleton<DataRoadworks>
    {
        public const string kVehiclePanelLockedTypeKey = "vehicle_panel_locked_type";
        public const string kFreeVehicleKey = "free_vehicle";

        public static string VehiclePanelLockedType
        {
            get { return PlayerPrefs.GetString(kVehiclePanelLockedTypeKey, "vehicle"); }
        }

        public static string FreeVehicle
        {
            get { return PlayerPrefs.GetString(kFreeVehicleKey, string.Empty); }
        }
    }
}
