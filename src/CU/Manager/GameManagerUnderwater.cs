/*
 * Starts the game. InitializeGame sets the collision layers, registers the app and logs app start.
 * It then creates the score, scene-info and purchase singletons under this object and starts a
 * coroutine. The coroutine loads the player customization data and then the player prefab through
 * Addressables. Once the prefab is instantiated, the screen is set to main menu and the listeners
 * queued by AddOnGameInitializedListener run once. When the active instance is destroyed, it
 * releases the customization asset and logs app quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CU.IAP;
using JALRITO.Managers;
using ELLEDEX;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace CU.Manager
{
	public class GameManagerUnderwater : Singleton<GameManagerUnderwater>, ELLEDEX.Interfaces.IGameManagerApp
	{
		/// <summary>
		/// Set by OnPlayerCustomizationInitialized and checked by the coroutine after loading.
		/// </summary>
		[SerializeField] private bool m_customizationLoadSucceed;

		private const string kPlayerAddress = "Underwater/Prefabs/Player/PlayerControllerUnderwater.prefab";
		private const string kCustomizationAddress = "UnderwaterPlayerCustomizationData";
		/// <summary>
		/// One-shot delegate, emptied after each invocation.
		/// </summary>
		private UnityAction m_onGameInitialized;
		
		public static PlayerCustomizationData PlayerCustomization { get; private set; }

		/// <summary>
		/// Initialize every manager that is needed for GameManagerUnderwater
		/// </summary>
		public void InitializeGame()
		{
			CU.Constants.Layers.SetCollisionMatrixFromConstants();
			
			GameManagerJALRITO.SetLocalApp(ELLEDEX.Constants.Apps.CurrentAppName.Underwater);
			UnityAnalyticsManager.tracker.Event_AppStart(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.Underwater));

			Singleton<ScoreManager>.Init(transform);
			Singleton<SceneInfoSubmarine>.Init(transform);
			Singleton<IAPUnderwater>.Init(transform);
			StartCoroutine(LoadAddressableResources());
		}
		public string GetMainMenuSceneName()
		{
			return "Underwater_Main_Menu";
		}

		public string GetIAPCatalogueAddress()
		{
			return "Underwater_IAP_Catalogue";
		}

		public bool FirstSceneIsAddressable()
		{
			return true;
		}

		public bool AutoInitializeGame()
		{
			return false;
		}

		public void UnloadGame()
		{
		}

		public void OnGameInitializedAction()
		{
			m_onGameInitialized?.Invoke();
			// Cleared after invoking, so each listener runs at most once. Listeners added later
			// wait for the next call.
			m_onGameInitialized = null;
		}

		public void AddOnGameInitializedListener(UnityAction action)
		{
			m_onGameInitialized += action;
		}

		private void OnDestroy()
		{
			// Only the registered singleton does this cleanup; any other copy being destroyed
			// skips it.
			if (Instance != null && Instance == this)
			{
				if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance != null)
				{
					AddressablesManager.ReleaseAsset(ScriptableObjectAddressable<PlayerCustomizationData>.Instance);
				}

				if (UnityAnalyticsManager.tracker != null)
				{
					UnityAnalyticsManager.tracker.Event_AppQuit(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.Underwater), "none");
				}
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				if (Instance != null && !Application.isEditor)
				{
					if (Instance == this)
					{
					}
				}
			}
		}

		private void OnApplicationQuit()
		{
			if (!Application.isEditor)
			{
				if (Instance != null)
				{
					if (Instance == this)
					{
					}
				}
			}
		}

		private IEnumerator LoadAddressableResources()
		{
			yield return ScriptableObjectAddressable<PlayerCustomizationData>.LoadInstanceCR(kCustomizationAddress, OnPlayerCustomizationInitialized);
			yield return null;
			// A failed customization load is only logged; the player prefab is still loaded
			// afterwards.
			if (!m_customizationLoadSucceed)
			{
				Debug.LogError("Customization could not be loaded!");
			}
			yield return AddressablesManager.LoadAsset<GameObject>(kPlayerAddress, OnPlayerLoaded, true);
		}

		private void OnPlayerCustomizationInitialized(PlayerCustomizationData pcd, bool succeed)
		{
			m_customizationLoadSucceed = succeed;
			if (succeed)
			{
				PlayerCustomization = pcd;
			}
			else
			{
				Debug.LogError("Customization Error When trying to assign!");
			}
		}

		/// <summary>
		/// On failure nothing else runs, so the queued initialized listeners are not invoked.
		/// </summary>
		private void OnPlayerLoaded(IAsyncOperation<GameObject> op)
		{
			if (op.Status == AsyncOperationStatus.Succeeded)
			{
				// Requires op.Result to be the loaded prefab.
				Instantiate(op.Result);
				GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
				OnGameInitializedAction();
			}
			else
			{
				Debug.LogError("Player Underwater could not be initialized!");
			}
		}
	}
}
