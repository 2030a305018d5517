/*
 * Thin wrapper over Unity's Resources API: every method ignores its bundle type and loads from
 * Resources folders, and GetAssetFromAsyncOperation expects the ResourceRequest that LoadAsync
 * returns.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ResourcesManager
{
    public static T Load<T>(string assetAddress, AssetBundleInfo.TYPE bundleType) where T : Object
    {
        return Resources.Load<T>(assetAddress);
    }

    public static T[] LoadAll<T>(string name, AssetBundleInfo.TYPE bundleType) where T : Object
    {
        return Resources.LoadAll<T>(name);
    }

    public static AsyncOperation LoadAsync<T>(string name, AssetBundleInfo.TYPE bundleType) where T : Object
    {
        return Resources.LoadAsync<T>(name);
    }

    public static T GetAssetFromAsyncOperation<T>(AsyncOperation operation) where T : Object
    {
        // Any other AsyncOperation makes this cast throw an InvalidCastException.
        return (T)((ResourceRequest)operation).asset;
    }
}
