/*
 * Editor-visible component holding one Addressables AssetReference; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[ExecuteInEditMode]
public class AssignAddressableSVGAsset : MonoBehaviour
{
	public AssetReference svgAssetRef;


}
