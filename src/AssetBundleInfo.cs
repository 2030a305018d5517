/*
 * Serializable bundle description: content type and URL set in the inspector, plus the AssetBundle
 * attached at runtime.
 */
using UnityEngine;

[System.Serializable]
public class AssetBundleInfo
{
    public enum  TYPE
	{
		SCENES,
		TEXTURES,
		SOUNDS,
		MATERIALS,
		PREFABS
	}

	[SerializeField]
	private TYPE type;

	[SerializeField]
	private string url;

	public TYPE Type { get { return type; } }
	public string Url { get { return url; } }


	/// <summary>
	/// Not serialized, because it is private and has no SerializeField.
	/// </summary>
	private AssetBundle associatedBundle;
	public AssetBundle AssociatedBundle { get { return associatedBundle; } set { associatedBundle = value; } }

	/// <summary>
	/// Two infos match when type and URL are equal; any other argument falls back to reference
	/// equality.
	/// </summary>
	public override bool Equals(object other)
	{
        if (other is AssetBundleInfo) {
            var info = other as AssetBundleInfo;
            return (info.Type == type) && (info.Url == url);
        }
        else
            return base.Equals(other);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}
