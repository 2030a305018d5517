// Stand-in for the old (0.x) Addressables AssetReference and AssetLabelReference (UnityEngine.AddressableAssets).
// The stand-in has no asset GUIDs: a reference holds the address (or scene name) of what it names.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField] string m_AssetGUID = "";

        public AssetReference()
        {
        }

        public virtual object RuntimeKey
        {
            get { return m_AssetGUID; }
        }

        /// <summary>The asset loaded through this reference (null until LoadAsset completes).</summary>
        public Object Asset { get; private set; }

        public IAsyncOperation<GameObject> Instantiate(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.Instantiate(this, parent, instantiateInWorldSpace);
        }

        public override string ToString()
        {
            return "[" + m_AssetGUID + "]";
        }
    }

    [Serializable]
    public class AssetLabelReference : IKeyEvaluator
    {
        [SerializeField] string m_LabelString;

        public string labelString
        {
            get { return m_LabelString; }
            set { m_LabelString = value; }
        }

        public object RuntimeKey
        {
            get { return m_LabelString; }
        }
    }
}
