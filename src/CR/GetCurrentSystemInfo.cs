/*
 * Collects the device language, region, currency symbol and date, plus a reference date read from
 * a web response, and raises InitCallback once the local, store and remote init flags are all
 * true. Start calls ReloadInfo, which clears the flags, fills local info at once, then either
 * starts the GetNistTimeData coroutine or copies the device clock into the remote fields.
 * ReloadInfo and the coroutine each check the flags, and whichever sees them all set calls
 * InitCallback. Separately, OnAwake starts CheckIfIsOnline, which updates the static online flag
 * that IsOnline returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace CR
{
    public class GetCurrentSystemInfo : Singleton<GetCurrentSystemInfo>
    {
        public bool useRemoteData = true;

        public bool getStoreCurrency = false;

        /// <summary>
        /// Static, so IsOnline needs no instance. OnAwake sets it true before the check finishes,
        /// so it reads true until a network error clears it.
        /// </summary>
        static private bool isOnline = false;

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

        [Header("Debug")]
        public Text debugText;
        
        [SerializeField]
        private bool localInfoInit = false;
        [SerializeField]
        private bool storeInfoInit = false;
        [SerializeField]
        private bool remoteInfoInit = false;

        public System.Action InitCallback;

        public static bool IsOnline()
        {
            return isOnline;
        }

        public bool Initialized
        {
            get
            {
                // Stays false while the remote date request is pending, because only
                // SetDefaultTime or the coroutine sets remoteInfoInit.
                return localInfoInit && storeInfoInit && remoteInfoInit;
            }
        }
        
        protected override void OnAwake()
        {
            isOnline = true;
            StartCoroutine(CheckIfIsOnline());
        }

        private void Start ()
        {
            ReloadInfo();
        }

        public void ReloadInfo ()
       {
            // The flags are cleared first so Initialized reads false while fresh data is gathered.
            localInfoInit = false;
            storeInfoInit = false;
            remoteInfoInit = false;

            GetLocalInfo();

            if(useRemoteData)
            {
                // StartCoroutine runs the coroutine up to its first yield before returning. In the
                // "CN" branch the remote date is therefore set while storeInfoInit is still false,
                // so the coroutine's own check fails and the check at the end of this method calls
                // InitCallback. Elsewhere the coroutine yields on its short wait, so storeInfoInit
                // is already true when the response arrives.
                StartCoroutine(GetNistTimeData());
                storeInfoInit = true;
            }
            else
            {
                storeCurrency = string.Empty;
                storeInfoInit = true;
                // Without remote data, the device clock stands in for the remote date.
                SetDefaultTime();
                localInfoInit = true;
            }
                      
            PrintText();

            // Fires only when everything was set without waiting, as in the no-remote branch or
            // the "CN" branch; otherwise the coroutine fires it later.
            if(localInfoInit && storeInfoInit && remoteInfoInit && InitCallback != null)
            {
                InitCallback();
            }
        }

        void GetLocalInfo ()
        {
            // In the editor, region and currency are fixed to "FR" and "€" and only the language
            // comes from Unity; on a device all three come from PreciseLocale.
            if(Application.isEditor)
            {
                localLanguage = Application.systemLanguage.ToString();
                localRegion = "FR";
                localCurrencySymbol = "€";
                // Day/month/year without zero padding: day 5 of month 3 gives "5/3/" followed by
                // the year.
                localDateString = string.Format("{0}/{1}/{2}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
                localDateTime = DateTime.Now;
                localInfoInit = true;
            }
            else
            {
                localLanguage = PreciseLocale.GetLanguage();
                localRegion = PreciseLocale.GetRegion();
                localCurrencySymbol = PreciseLocale.GetCurrencySymbol();
                DateTime localTime = DateTime.Now;
                localDateString = string.Format("{0}/{1}/{2}", localTime.Day, localTime.Month, localTime.Year);
                localDateTime = localTime;
                localInfoInit = true;
            }
        }

        private IEnumerator TryGetStoreInfo ()
        {
            Debug.Log("old code being launched");
            yield break;
        }

        void PrintText ()
        {
            if(!debugText)
            {
                return;
            }

            debugText.text = string.Format("local language: {0}\nlocal region: {1} \nlocal date: {2}\nlocal currency: {3}\nremote date: {4}\nstore currency: {5}",
                localLanguage,
                localRegion,
                localDateString,
                localCurrencySymbol,
                remoteDateString,
                storeCurrency);
        }

        public bool IsInChina ()
        {
            // Region "CN" is China ("CH" is Switzerland); a null localRegion would throw.
            return localRegion.Equals("CN");
        }

        private void SetDefaultTime()
        {
            // Shared by the no-remote, "CN" and network-error paths; each of them ends up with
            // remote info marked as initialized.
            remoteDateTime = DateTime.Now;
            remoteDateString = string.Format("{0}/{1}/{2}", remoteDateTime.Day, remoteDateTime.Month, remoteDateTime.Year);
            remoteInfoInit = true;
        }

        private IEnumerator GetNistTimeData () //get from nist.time.gov
        {
            if(IsInChina())
            {
                SetDefaultTime();
                if (localInfoInit && storeInfoInit && remoteInfoInit && InitCallback != null)
                {
                    InitCallback();
                }

                yield break;
            }

            // Because of this wait, control returns to ReloadInfo before any request is sent.
            yield return new WaitForSeconds(0.02f);
            using (UnityWebRequest www = UnityWebRequest.Get("http://nist.time.gov/actualtime.cgi?lzbc=siqm9b"))
            {
                yield return www.SendWebRequest();

                // Only network-level failures land here. A response with an HTTP error status goes
                // on to parsing, and if no value is found the catch path takes over.
                if (www.isNetworkError)
                {
                    Debug.Log(www.error);
                    SetDefaultTime();
                    if (localInfoInit && storeInfoInit && InitCallback != null)
                    {
                        InitCallback();
                    }
                }
                else
                {
                    try
                    {
                        string result = www.downloadHandler.text;
                        // Takes the text between time=" and the next quote. With no match, Value
                        // is empty and Convert.ToInt64 throws, which the catch below handles.
                        string timeText = Regex.Match(result, @"(?<=\btime="")[^""]*").Value;
                        // The value is divided by 1000 and then added as milliseconds, so it is
                        // read as microseconds since the Unix epoch: "1500000000000000" becomes
                        // 1,500,000,000,000 ms.
                        double milliseconds = Convert.ToInt64(timeText) / 1000.0;

                        // The new DateTime has Kind Unspecified, which ToLocalTime treats as UTC,
                        // so the result is in the device's time zone.
                        System.DateTime date = new System.DateTime(1970, 1, 1).AddMilliseconds(milliseconds).ToLocalTime();
                        remoteDateTime = date;
                        remoteDateString = string.Format("{0}/{1}/{2}", date.Day, date.Month, date.Year);
                        PrintText();
                        remoteInfoInit = true;
                        if (localInfoInit && storeInfoInit && remoteInfoInit && InitCallback != null)
                        {
                            InitCallback();
                        }
                    }
                    catch
                    {
                        Debug.Log("format is not correct for remote date");
                        // On a parse error the local date stands in for the remote date.
                        remoteDateString = localDateString;
                        remoteDateTime = localDateTime;
                        remoteInfoInit = true;
                        if (localInfoInit && storeInfoInit && InitCallback != null)
                        {
                            InitCallback();
                        }
                    }
                }
            }
        }

        private static CultureInfo GetCultureDefault(SystemLanguage language)
        {
            // Compares the enum name with each culture's English name, so SystemLanguage.French
            // matches "French". Returns null when no English name equals the enum name exactly.
            return CultureInfo.GetCultures(CultureTypes.AllCultures)
                            .FirstOrDefault(x => x.EnglishName == System.Enum.GetName(language.GetType(), language));
        }

        public static IEnumerator CheckIfIsOnline (UnityAction callbackIfOnline = null, UnityAction onSentFailed = null)
        {
            using (UnityWebRequest www = UnityWebRequest.Get("https://status.example/apps/internet_check.txt"))
            {
                yield return www.SendWebRequest();

                // Only isNetworkError counts as offline. A finished request with an HTTP error
                // status still sets isOnline true and calls callbackIfOnline.
                if (www.isNetworkError)
                {
                    Debug.Log(www.error);
                    isOnline = false;
                    if(onSentFailed != null)
                    {
                        onSentFailed();
                    }
                } 
                else
                {
                    isOnline = true;
                    if(callbackIfOnline != null)
                    {
                        callbackIfOnline();
                    }
                }
            }
        }
    }
}
