/*
 * Test component: ticking load in the inspector loads the GameObject at address once and
 * instantiates it on success.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using ELLEDEX;

public class LoadAssetTest : MonoBehaviour
{
	public string address;
	public bool load = false;

	// Update is called once per frame
	void Update()
	{
		if(load) {
			LoadAsset();
		}
		// Cleared every frame, so each tick of load triggers exactly one request.
		load = false;
	}

	void LoadAsset()
	{
		AddressablesManager.LoadAsset<GameObject>(address,OnFinished);
	}

	void OnFinished(IAsyncOperation<GameObject> op)
	{
		if (op.Status == AsyncOperationStatus.Succeeded) {
			Debug.Log("Succeed!");
			Instantiate(op.Result);
		}
		else {
			Debug.LogError("ERROR!");
		}
	}
}
