/*
 * Generic addressable singleton for ScriptableObject subclasses: each T declared as Foo :
 * ScriptableObjectAddressable<Foo> gets its own static instance and callback list. LoadInstance
 * queues a callback and loads the asset by address, either now or once AddressablesManager reports
 * initialization. The load callback stores the instance, runs OnInitialized, fires the queued
 * callbacks once and clears them.
 */
using ELLEDEX;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

public class ScriptableObjectAddressable<T> : ScriptableObject where T : ScriptableObjectAddressable<T>
{
	private static T instance = null;

	public static UnityAction<T, bool> OnScriptableObjectSingletonInitialized;

	public static T Instance
	{
		get
		{
			if(HasInstance == false) return null;
			return instance;
		}
		set
		{
			instance = value;
		}
	}

	private static bool HasInstance
	{
		get
		{
			return instance != null;
		}
	}

	static void OnInstanceLoaded(IAsyncOperation<T> op)
	{
		if (op.Status == AsyncOperationStatus.Succeeded) {
			instance = op.Result;
			instance.OnInitialized();
			if (OnScriptableObjectSingletonInitialized != null) {
				OnScriptableObjectSingletonInitialized(instance, true);
				OnScriptableObjectSingletonInitialized = null;
			}
		}
		else {
			if (OnScriptableObjectSingletonInitialized != null) {
				OnScriptableObjectSingletonInitialized(null, false);
				OnScriptableObjectSingletonInitialized = null;
			}
			OnInitializationFailed();
		}
	}

	static void OnInstanceLoadedScriptableObject(IAsyncOperation<ScriptableObject> op)
	{
		if (op.Status == AsyncOperationStatus.Succeeded) {
			// The asset at the address must be a T, or this cast throws.
			instance = (T)op.Result;
			instance.OnInitialized();
			// Every callback queued so far fires once with (instance, true), then the list is
			// cleared; if two LoadInstance calls overlap, the first completion serves both and the
			// second only replaces instance.
			if (OnScriptableObjectSingletonInitialized != null) {
				OnScriptableObjectSingletonInitialized(instance, true);
				OnScriptableObjectSingletonInitialized = null;
			}
		}
		else {
			if (OnScriptableObjectSingletonInitialized != null) {
				OnScriptableObjectSingletonInitialized(null, false);
				OnScriptableObjectSingletonInitialized = null;
			}
			OnInitializationFailed();
		}
	}
	public static void LoadInstance(string address, UnityAction<T, bool> onInstanceLoaded)
	{
		OnScriptableObjectSingletonInitialized += onInstanceLoaded;

		// Before initialization, the load is deferred to the OnAddressablesInitialized event.
		if(!AddressablesManager.IsAddressablesInitialized) {
			AddressablesManager.OnAddressablesInitialized += () => {
				AddressablesManager.LoadAsset<ScriptableObject>(address, OnInstanceLoadedScriptableObject, true);
			};
		}
		else {
			AddressablesManager.LoadAsset<ScriptableObject>(address, OnInstanceLoadedScriptableObject, true);
		}
	}

	public static IEnumerator LoadInstanceCR(string address, UnityAction<T, bool> onInstanceLoaded)
	{
		OnScriptableObjectSingletonInitialized += onInstanceLoaded;

		if(AddressablesManager.IsAddressablesInitialized) {
			yield return AddressablesManager.LoadAsset<ScriptableObject>(address, OnInstanceLoadedScriptableObject, true);
		}
		else {
			// The callback added above stays queued and fires on a later successful or failed
			// load.
			Debug.LogError("Addressables Manager not initialized, cannot launch coroutine!");
		}
	}

	public static void Release()
	{
		if (instance != null)
			AddressablesManager.ReleaseAsset<T>(instance);
	}

	public static void OnInitializationFailed()
	{
		Debug.LogError("scriptable object could not be initialized");
	}

	/// <summary>
	/// Runs after instance is set, so overrides can use Instance.
	/// </summary>
	public virtual void OnInitialized()
	{
		Debug.Log(instance.name + " scriptable object initialized");
	}
}
