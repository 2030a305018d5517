/*
 * In Awake, sets its GameObject active only if the running app appears in either inspector list,
 * and setNotActiveInApps inverts that outcome. When CarCityWorld.IsJALRITO is true, entries are
 * compared with Apps.CarCityWorld; otherwise they are compared with Apps.AppBundlesCode.
 * ActiveInApps values are converted to codes by Apps.GetAppCodeAsString, while
 * ActiveInAppsWithCode entries are compared as written.
 */
using UnityEngine;
using static ELLEDEX.Constants;

public class SetActiveDependingOnApp : MonoBehaviour
{
    public bool  setNotActiveInApps;
    public Apps.CurrentAppName[] ActiveInApps;
    public string[] ActiveInAppsWithCode;
    // Use this for initialization
  void Awake()
    {
        // One match in either list is enough. Null or empty lists leave this false, so the object
        // is deactivated unless the result is inverted.
        bool valueToEnable = false;

        if (CarCityWorld.IsJALRITO)
        { 
            if (ActiveInApps != null)
            {
                for (int i = 0; i < ActiveInApps.Length; ++i)
                {
                    if (Apps.GetAppCodeAsString(ActiveInApps[i]) == Apps.CarCityWorld)
                    {
                        valueToEnable = true;
                    }
                }
            }

            if (ActiveInAppsWithCode != null)
            {
                for (int i = 0; i < ActiveInAppsWithCode.Length; ++i)
                {
                    if (ActiveInAppsWithCode[i] == Apps.CarCityWorld)
                    {
                        valueToEnable = true;
                    }
                }
            }
        }
        else
        {
            string bundleCode = Apps.AppBundlesCode;
            if (ActiveInApps != null)
            {
                for (int i = 0; i < ActiveInApps.Length; ++i)
                {
                    if (Apps.GetAppCodeAsString(ActiveInApps[i]) == bundleCode)
                    {
                        valueToEnable = true;
                    }
                }
            }

            if (ActiveInAppsWithCode != null)
            {
                for (int i = 0; i < ActiveInAppsWithCode.Length; ++i)
                {
                    if (ActiveInAppsWithCode[i] == bundleCode)
                    {
                        valueToEnable = true;
                    }
                }
            }
        }

        if (setNotActiveInApps)
        {
            // Turns the lists into exclusions: a listed app then gets false, and every other app
            // true.
            valueToEnable = !valueToEnable;
        }

        gameObject.SetActive(valueToEnable);
   }
}
