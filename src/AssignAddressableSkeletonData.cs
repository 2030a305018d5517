/*
 * Component pairing an Addressables reference to skeleton data with a Spine SkeletonAnimation;
 * fields only.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class AssignAddressableSkeletonData : MonoBehaviour
{
	public AssetReference skeletonAssetData;
	public Spine.Unity.SkeletonAnimation skeleton;

}
