/*
 * Loads an IAP catalogue asset by address through AddressablesManager. When the asset is an
 * IAPGameProductsListScriptableObject, it creates the standalone IAP UI from a Resources prefab
 * and gives it the catalogue. It then registers that UI with UIManager, either at once or when the
 * singleton initializes, and closes it so it starts hidden. The caller's callback is kept in
 * static state and runs once after the load ends, whether the load succeeded or not.
 */
using JALRITO.Managers;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using ELLEDEX;

namespace ELLEDEX
{
    public static class GameManagersHelper
    {
        public static string kIapStandaloneUIResourcePath = "Prefabs/UI/IAP/Standalone_IAP_UI";
        /// <summary>
        /// Holds a single pending callback shared by all calls, so only the latest caller's
        /// callback is kept.
        /// </summary>
        static UnityAction m_onCompleted;
        static IAPGameProductsListScriptableObject m_catalogue;

        /// <summary>
        /// Instantiate a iap catalogue from address load it from addressables and instantiate the IAP Standalone UI
        /// </summary>
        /// <param name="catalogueAddress">JALRITO catalogue address = "IID SOURCE/JALRITO_ps2"</param>
        /// <param name="onComplete">Callback on done</param>
        public static void LoadIapStandaloneCatalogue(string catalogueAddress, UnityAction onComplete)
        {
            // Clearing before adding drops any callback from an earlier load that has not
            // finished, instead of combining both.
            m_onCompleted = null;
            m_onCompleted += onComplete;
            AddressablesManager.LoadAsset<ScriptableObject>(catalogueAddress, OnCatalogueLoaded, true);
        }

        static void OnCatalogueLoaded(IAsyncOperation<ScriptableObject> op)
        {
            // On a failed load nothing is created or released, but the callback below still runs.
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                m_catalogue = op.Result as IAPGameProductsListScriptableObject;
                // A result of another type casts to null, so the UI is skipped but the asset is
                // still released.
                if (m_catalogue)
                {
                    var getFullVersionUiGo = UnityEngine.Object.Instantiate(
                        Resources.Load<GameObject>(
                            kIapStandaloneUIResourcePath
                        )
                    );
                    if (getFullVersionUiGo)
                    {
                        var uiMenu = getFullVersionUiGo.GetComponent<GetFullVersionCanvasWithCarCityWorld>();
                        if (uiMenu)
                        {
                            uiMenu.IAPCatalogue = m_catalogue;
                            if (ELLEDEX.UIManager.Instance != null)
                            {
                                ELLEDEX.UIManager.Instance.SetGetFullVersionCanvas(uiMenu);
                            }
                            else
                            {
                                // If UIManager does not exist yet, registration is deferred to its
                                // initialization event; the lambda captures this uiMenu instance.
                                ELLEDEX.UIManager.OnInitializedSingleton += () =>
                                {
                                    UIManager.Instance.SetGetFullVersionCanvas(uiMenu);
                                };
                            }
                            uiMenu.Close();
                        }
                    }
                }
                // Released after the UI has taken its reference to the catalogue.
                AddressablesManager.ReleaseAsset(op.Result);
            }
            if (m_onCompleted != null)
            {
                m_onCompleted();
                // Cleared after invoking so the callback fires at most once per load.
                m_onCompleted = null;
            }
        }
    }
}
