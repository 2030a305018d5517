/*
 * Serializable snapshot of device and store data. GetLocalInfo fills the locale language, region
 * and currency symbol plus the current local time, while the store, remote and device fields are
 * left for other code to set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Polyglot;

[Serializable]
public class DeviceSystemInfo
{
    [Header("Device Info")]
    public string localLanguage;
    public string localRegion;
    public string localDateString;
    public string localCurrencySymbol;
    public DateTime localDateTime;

    [Header("Store Info")]
    public string storeCurrency;

    [Header("Online Info")]
    public string remoteDateString;
    public DateTime remoteDateTime;
    public string deviceModel;
    public string operatingSystem;

    public void GetLocalInfo()
    {
        localLanguage = PreciseLocale.GetLanguage();
        localRegion = PreciseLocale.GetRegion();
        localCurrencySymbol = PreciseLocale.GetCurrencySymbol();

        var timeNow = System.DateTime.Now;
        // Day/month/year without zero padding.
        localDateString = string.Format("{0}/{1}/{2}",timeNow.Day,timeNow.Month,timeNow.Year);
        localDateTime = timeNow;
    }


}
