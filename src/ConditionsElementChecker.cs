/*
 * Decides whether a configured element applies on this device by running optional filters in
 * order: editor-only, date range, current language and current app code. The first failing filter
 * returns false. A filter whose flag is off, or whose list is null or empty, lets everything
 * through.
 */
using System;
using ELLEDEX.IAP;
using Polyglot;
using UnityEngine;
using ELLEDEX;
using ELLEDEX.Functions;

[Serializable]
public class ConditionsElementChecker
{
    const string kDateFormat = "dd-MM-yyyy";


    // ------------------------------------------
    // INSPECTOR 
    // ------------------------------------------
    public bool inEditorOnly;

    public bool checkDates;
    [Tooltip("format = dd-MM-yyyy")]
    public string startDate = kDateFormat;
    [Tooltip("format = dd-MM-yyyy")]
    public string endDate = kDateFormat;

    public bool checkLanguages;
    public Language[] languages;
    
    public bool checkAppCode;
    public bool dontIncludeInTheseApps;
    public Constants.Apps.CurrentAppName[] appCodes;
    public string[] appCodesString;

    public bool checkTypeOfUser;
    public TypeOfUser[] iapUsers;

    public bool IsInRange()
    {
        if (inEditorOnly && !Application.isEditor)
        {
            return false;
        }
        
        if (checkDates)
        {
            // Both bounds must be set and changed from the placeholder; otherwise dates are not
            // checked at all.
            if (!String.IsNullOrEmpty(startDate) && !String.IsNullOrEmpty(endDate) && startDate != kDateFormat && endDate != kDateFormat)
            {
                var dtStart = Date.ToDateTime(startDate, kDateFormat);
                var dtEnd = Date.ToDateTime(endDate, kDateFormat);

                bool dateIsBetweenRange = Date.DateIsBetweenRange(DateTime.Now, dtStart, dtEnd);
                if (!dateIsBetweenRange)
                {
                    ConsoleProDebug.LogToFilter("Element not in date range!", "Network");
                    return false;
                }
            }
        }

        if (checkLanguages)
        {
            if (languages != null && languages.Length > 0)
            {
                // Matches against the language selected in Localization, not the device language.
                var currentLang = Localization.Instance.SelectedLanguage;
                bool currentLangIsInSelectedLangs = false;
                for (int i = 0; i < languages.Length; i++)
                {
                    if (languages[i] == currentLang)
                    {
                        currentLangIsInSelectedLangs = true;
                        break;
                    }
                }

                if (!currentLangIsInSelectedLangs)
                {
                    return false;
                }
            }
        }

        if (checkAppCode)
        {
            if (appCodes != null && appCodes.Length > 0)
            {
                var includeInList = false;

                for (int i = 0; i < appCodes.Length; i++)
                {
                    // Enum entries are converted to their string code before being compared with
                    // the running app's code.
                    if (Constants.Apps.GetAppCodeAsString(appCodes[i]) == Constants.Apps.AppBundlesCode)
                    {
                        includeInList = true;
                        break;
                    }
                }

                // Runs only when appCodes is non-empty, since the whole block is gated on it.
                for (int i = 0; i < appCodesString.Length; i++)
                {
                    if (appCodesString[i] == Constants.Apps.AppBundlesCode)
                    {
                        includeInList = true;
                        break;
                    }
                }
                
                // Turns the list into an exclusion list: if the current app matches, includeInList
                // becomes false and the element is rejected; if nothing matches, it becomes true.
                if (dontIncludeInTheseApps)
                {
                    includeInList = !includeInList;
                }

                if (!includeInList)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
