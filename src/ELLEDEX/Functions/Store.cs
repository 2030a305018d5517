/*
 * Builds app-specific localization keys and returns their Polyglot strings for the store link and
 * for campaign parameters. Each key is Apps.AppBundlesCode plus a fixed middle part, followed by
 * AMAZON when Constants.Store.IsAmazonPlatform is set or ANDROID otherwise.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
    public static class Store
    {
        public static string GetCurrentAppStoreLink()
        {
            string appCode = ELLEDEX.Constants.Apps.AppBundlesCode;

            if (!string.IsNullOrEmpty(appCode))
            {
                // Example: app code ABC on a non-Amazon build gives ABC-STORE-ANDROID.
                string storeLinkKey = appCode + "-STORE-";

                if (ELLEDEX.Constants.Store.IsAmazonPlatform)
                {
                    storeLinkKey += "AMAZON";
                }
                else
                {
                    storeLinkKey += "ANDROID";
                }

                // Checking KeyExist first sends a missing key to the logged error and empty result
                // below.
                if (Polyglot.Localization.KeyExist(storeLinkKey))
                {
                    return Polyglot.Localization.Get(storeLinkKey);
                }
            }

            // Error return. Default one
            Debug.LogError("UTM localized key could not be found");
            // Callers get an empty string, not null, when the app code is null or empty or when
            // the key is absent.
            return string.Empty;
        }

        public static string GetNewsUTM()
        {
            string appCode = ELLEDEX.Constants.Apps.AppBundlesCode;

            if (!string.IsNullOrEmpty(appCode))
            {
                // Same scheme, e.g. ABC-UTM-NEWS-AMAZON on an Amazon build.
                string utmNewsKey = appCode + "-UTM-NEWS-";

                if (ELLEDEX.Constants.Store.IsAmazonPlatform)
                {
                    utmNewsKey += "AMAZON";
                }
                else
                {
                    utmNewsKey += "ANDROID";
                }

                if (Polyglot.Localization.KeyExist(utmNewsKey))
                {
                    return Polyglot.Localization.Get(utmNewsKey);
                }
            }

            // Error return. Default one
            Debug.LogError("UTM localized key could not be found");
            return string.Empty;
        }

        public static string GetRatingsUTM()
        {
            string appCode = ELLEDEX.Constants.Apps.AppBundlesCode;

            if (!string.IsNullOrEmpty(appCode))
            {
                // Same scheme, e.g. ABC-UTM-RATING-ANDROID on other builds.
                string utmRatingKey = appCode + "-UTM-RATING-";

                if (ELLEDEX.Constants.Store.IsAmazonPlatform)
                {
                    utmRatingKey += "AMAZON";
                }
                else
                {
                    utmRatingKey += "ANDROID";
                }

                if (Polyglot.Localization.KeyExist(utmRatingKey))
                {
                    return Polyglot.Localization.Get(utmRatingKey);
                }
            }

            // Error return. Default one
            Debug.LogError("UTM localized key could not be found");
            return string.Empty;
        }
    }
}
