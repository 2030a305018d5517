// Stand-in for spine-unity's inspector attributes (they only pick names in the Unity editor).
using UnityEngine;

namespace Spine.Unity
{
    public abstract class SpineAttributeBase : PropertyAttribute
    {
        public string dataField = "";
        public string startsWith = "";
        public bool includeNone = true;
        public bool fallbackToTextField;
    }

    public class SpineAnimation : SpineAttributeBase
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineSkin : SpineAttributeBase
    {
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineSlot : SpineAttributeBase
    {
        public SpineSlot(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineBone : SpineAttributeBase
    {
        public SpineBone(string startsWith = "", bool includeNone = true, string dataField = "", bool fallbackToTextField = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineAttachment : SpineAttributeBase
    {
        public bool currentSkinOnly;
        public string slotField = "";

        public SpineAttachment(bool currentSkinOnly = true, string slotField = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.currentSkinOnly = currentSkinOnly;
            this.slotField = slotField;
            this.dataField = dataField;
            this.includeNone = includeNone;
            this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineAtlasRegion : PropertyAttribute
    {
        public string atlasAssetField;

        public SpineAtlasRegion(string atlasAssetField = "")
        {
            this.atlasAssetField = atlasAssetField;
        }
    }
}
