// Stand-in for spine-unity's SkeletonDataAsset and AtlasAsset: ScriptableObjects that read their exported text
// (skeleton JSON, .atlas) once into SkeletonData / Atlas.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        public float scale = 0.01f;
        public TextAsset skeletonJSON;

        [NonSerialized] SkeletonData m_SkeletonData;

        /// <summary>The data read from skeletonJSON; null (with an error unless quiet) when there is none or it does not parse.</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (m_SkeletonData != null)
            {
                return m_SkeletonData;
            }
            if (skeletonJSON == null)
            {
                if (!quiet)
                {
                    Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
                }
                return null;
            }
            try
            {
                m_SkeletonData = new SkeletonJson { Scale = scale }.ReadSkeletonData(skeletonJSON.text);
                m_SkeletonData.name = name;
            }
            catch (Exception e)
            {
                if (!quiet)
                {
                    Debug.LogError("Error reading skeleton JSON file for SkeletonData asset: " + name + "\n" + e.Message);
                }
            }
            return m_SkeletonData;
        }
    }

    public class AtlasAsset : ScriptableObject
    {
        public TextAsset atlasFile;

        [NonSerialized] Atlas m_Atlas;

        public Atlas GetAtlas()
        {
            if (m_Atlas == null)
            {
                if (atlasFile == null)
                {
                    Debug.LogError("Atlas file not set for atlas asset: " + name);
                    return null;
                }
                m_Atlas = new Atlas(atlasFile.text);
            }
            return m_Atlas;
        }
    }
}
