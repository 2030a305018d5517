using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The mini TV's episode catalogue as an addressable asset ("CCTVData"). The TV reads the copy in
/// Resources (cctvFileName); on load the asset's selection is compared with that copy, and in the
/// editor a changed selection is written to it, so that a build ships what the asset holds.
/// </summary>
public class VideoSelectionScriptableObject : ScriptableObjectAddressable<VideoSelectionScriptableObject>
{
	/// <summary>
	/// Resources path of the catalogue's file (a VideoSelectionJSONContainer).
	/// </summary>
	public const string cctvFileName = "CCTV/VideoSelection";

	public VideoSelection container = new VideoSelection();

	/// <summary>
	/// Called once the comparison is done.
	/// </summary>
	[NonSerialized]
	public UnityAction OnVideosSelectionComparedWithLocal;

	public IEnumerator CompareVideoSelectionSetNewAndSaveToLocalCR()
	{
		string selection = JsonUtility.ToJson(new VideoSelectionJSONContainer { container = container });
		TextAsset local = Resources.Load<TextAsset>(cctvFileName);
		string localSelection = local != null ? JsonUtility.ToJson(JsonUtility.FromJson<VideoSelectionJSONContainer>(local.text)) : string.Empty;

		if (localSelection != selection)
		{
			if (Application.isEditor)
			{
				string path = Application.dataPath + "/Resources/" + cctvFileName + ".json";
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, selection);
				Debug.Log("CCTV catalogue saved to " + path);
			}
			else
			{
				Debug.LogWarning("CCTV catalogue in Resources differs from " + name);
			}
		}

		yield return null;

		if (OnVideosSelectionComparedWithLocal != null)
		{
			OnVideosSelectionComparedWithLocal();
		}
	}
}
