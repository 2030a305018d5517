/*
 * Reports which map content is unlocked, using integer PlayerPrefs flags where any value of 1 or
 * more counts as owned. The full-product flag unlocks every map. In the CarCityWorld app, every
 * getter instead returns the single subscription state. The two static methods set all four flags
 * to 1 or all to 0.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace CU.IAP
{
    public class IAPUnderwater : Singleton<IAPUnderwater>
    {

        /// <summary>
        /// <para>Returns true if the winter(beach) map was bought.</para>
        /// <para>It will also return true if all the maps are bought</para>
        /// </summary>
        public static bool WinterProductBought {
            get {
                // In that app, one subscription answers every product query, so all getters agree.
                if (ELLEDEX.Constants.Apps.IsCarCityWorld) {
                    return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
                }

                return PlayerPrefs.GetInt("cs_full_product", 0) >= 1 || PlayerPrefs.GetInt("cs_winter_product", 0) >= 1;
            }
        }

        public static bool NightProductBought {
            get {
                if (ELLEDEX.Constants.Apps.IsCarCityWorld) {
                    return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
                }

                return PlayerPrefs.GetInt("cs_full_product", 0) >= 1 || PlayerPrefs.GetInt("cs_night_product", 0) >= 1;
            }
        }

        public static bool AlienProductBought {
            get {
                if (ELLEDEX.Constants.Apps.IsCarCityWorld) {
                    return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
                }

                return PlayerPrefs.GetInt("cs_full_product", 0) >= 1 || PlayerPrefs.GetInt("cs_alien_product", 0) >= 1;
            }
        }

        public static bool AllProductsBought {
            get {
                if (ELLEDEX.Constants.Apps.IsCarCityWorld) {
                    return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
                }

                // True with the full product, or when all three map flags are set. Owning only one
                // or two maps gives false.
                return PlayerPrefs.GetInt("cs_full_product", 0) >= 1 || (PlayerPrefs.GetInt("cs_winter_product", 0) >= 1 && PlayerPrefs.GetInt("cs_night_product", 0) >= 1 && PlayerPrefs.GetInt("cs_alien_product", 0) >= 1);
            }
        }

        /// <summary>
        /// Check if all the products/maps are not bought
        /// </summary>
        public static bool NoProductsBought {
            get {
                if (ELLEDEX.Constants.Apps.IsCarCityWorld) {
                    // This is not the inverse of AllProductsBought. With only the winter map
                    // bought, both properties are false.
                    return !JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
                }

                return PlayerPrefs.GetInt("cs_full_product", 0) < 1 && PlayerPrefs.GetInt("cs_winter_product", 0) < 1 && PlayerPrefs.GetInt("cs_night_product", 0) < 1 && PlayerPrefs.GetInt("cs_alien_product", 0) < 1;
            }
        }

        /// <summary>
        /// Buys all products forcefully
        /// </summary>
        public static void BuyAllProductsForced()
        {
            // Only writes the values; PlayerPrefs.Save is not called here.
            PlayerPrefs.SetInt("cs_winter_product", 1);
            PlayerPrefs.SetInt("cs_night_product", 1);
            PlayerPrefs.SetInt("cs_alien_product", 1);
            PlayerPrefs.SetInt("cs_full_product", 1);
        }

        /// <summary>
        /// Resetts products forcefully
        /// </summary>
        public static void ResetPurchases()
        {
            // Sets the keys to 0 instead of deleting them. The getters treat 0 the same as a
            // missing key, because their default is 0.
            PlayerPrefs.SetInt("cs_winter_product", 0);
            PlayerPrefs.SetInt("cs_night_product", 0);
            PlayerPrefs.SetInt("cs_alien_product", 0);
            PlayerPrefs.SetInt("cs_full_product", 0);
        }
    }

}
