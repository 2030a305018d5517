/*
 * Central store of the product identifiers for the yearly, monthly, weekly and lifetime
 * subscriptions, plus a store URI prefix and a free-trial key; the debug canvas also reads the
 * current product ids as PlayerPrefs keys.
 */
using UnityEngine;

namespace JALRITO.Constants
{
    public static class IAP
    {
        public static string kPlatformPrefix
        {
            get
            {
                return "market://";
            }
        }

        public const string kSubscriptionYear = "jalrito_sub_year2";
        /// <summary>
        /// Each list holds every id for a tier; for year and month an older id comes first and the
        /// current constant last.
        /// </summary>
        public static readonly string[] kSubscriptionYearList = new string[]
        {
            "jalrito_sub_year1",
            kSubscriptionYear,
        };

        public const string kSubscriptionMonth = "jalrito_sub_monthly2";
        public static readonly string[] kSubscriptionMonthList = new string[]
        {
            "jalrito_sub_monthly1",
            kSubscriptionMonth,
        };

        public const string kSubscriptionWeek = "jalrito_sub_week1";
        public static readonly string[] kSubscriptionWeekList = new string[]
        {
            kSubscriptionWeek,
        };

        public const string kSubscriptionLifetime = "jalrito_lifetime1";
        public static readonly string[] kSubscriptionLifetimeList = new string[]
        {
            kSubscriptionLifetime,
        };

        public const string kRemoteLocalizationLink = "";

        public const string kFreeTrailFinished = "free_trial_finished";
    }
}
