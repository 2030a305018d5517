/*
 * Button that preloads an addressable scene's dependencies, then fades into that scene. A click
 * starts the preload through AddressablesManager and stores the operation in op. Update mirrors
 * its progress into the fill image and the debug text. The completion callback loads the scene on
 * success and logs otherwise.
 */
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using DG.Tweening;
using ELLEDEX;

[RequireComponent(typeof(Button))]
public class DownloadAndLoadGameBundle : MonoBehaviour
{
	public AssetReference sceneToLoad;
	public Image percentageImage;
	public float time;
	public string dataPathForCatalogs;
	public Text debugText;

	bool m_loading = false;
	private IAsyncOperation op;

	// Start is called before the first frame update
	void Start()
	{
		GetComponent<Button>().onClick.AddListener(DownloadAndLoadScene);
	}

	// Update is called once per frame
	void Update()
	{
		if (m_loading && op != null) {
			// Overwrites the inspector value each frame with the last polled progress.
			time = op.PercentComplete;

			if (percentageImage != null) {
				percentageImage.fillAmount = time;
			}

			// At 0.995 or more the bar is snapped to 1 and polling ends; below that, polling
			// continues every frame.
			if (time >= 0.995f) {
				if (percentageImage != null) percentageImage.fillAmount = 1f;
				m_loading = false;
			}

			if (debugText != null) {
				// For example, progress 0.5 shows as loading: 50%.
				debugText.text = "loading: " + (time * 100).ToString() + "%";
			}
		}
	}

	private void DownloadAndLoadScene()
	{
		// Each click also scales the button by 1.25 from its current size, so repeated clicks
		// compound: 1, 1.25, 1.5625.
		m_loading = true;
		Debug.Log("started loading");
		if (debugText != null) {
			debugText.text = "started loading";
		}

		//apply dotween
		transform.DOScale(transform.localScale.x * 1.25f, 0.5f).SetEase(Ease.OutElastic);

		op = AddressablesManager.PreloadDependencies(sceneToLoad, OnCatalogueLoaded);
	}

	void OnSceneLoaded(IAsyncOperation operation)
	{
		ScenesManager.Instance.FadeAndLoadScene(sceneToLoad, destroyPrevScene: true);
	}

	void OnCatalogueLoaded(IAsyncOperation operation)
	{
		if (operation.Status == AsyncOperationStatus.Succeeded) {
			if (debugText != null) {
				debugText.text = "Load Catalogs: operation succeeded! Loading Scene";
			}
			Debug.Log("Load Catalogs: operation succeeded! Loading Scene");

			ScenesManager.Instance.FadeAndLoadScene(sceneToLoad, destroyPrevScene: true);
		}
		else if (operation.Status == AsyncOperationStatus.Failed) {
			if (debugText != null) {
				debugText.text = "operation failed";
			}
			Debug.Log("operation failed");
		}
		else {
			if (debugText != null) {
				debugText.text = "operation is none ???";
			}
			Debug.Log("operation is none ???");
		}

		// Releases the callback argument, not the field, since a second click before this runs
		// has already replaced op.
		operation.Release();
	}
}
