// Stand-in for spine-unity's components: SkeletonRenderer / SkeletonAnimation (MonoBehaviour) and SkeletonGraphic (UI
// graphic) build a Skeleton from their SkeletonDataAsset (an empty one when none is set) and advance their
// AnimationState on the loop's clock in Update; nothing is drawn. SkeletonExtensions: the Unity-side helpers called.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SpineSkin] public string initialSkinName = "default";

        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] public bool valid;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            skeleton = SkeletonFactory.NewSkeleton(skeletonDataAsset, initialSkinName);
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public AnimationState state;
        [SerializeField] [SpineAnimation] private string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            state = new AnimationState(skeleton.data);
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        void Update()
        {
            Initialize(false);
            state.Update(Time.deltaTime * timeScale);
            skeleton.UpdateWorldTransform();
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SpineSkin] public string initialSkinName = "default";
        [SpineAnimation] public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;

        [NonSerialized] Skeleton m_Skeleton;
        [NonSerialized] AnimationState m_State;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_State;
            }
        }

        public bool IsValid
        {
            get { return m_Skeleton != null; }
        }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
            {
                return;
            }
            m_Skeleton = SkeletonFactory.NewSkeleton(skeletonDataAsset, initialSkinName);
            m_State = new AnimationState(m_Skeleton.data);
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                m_State.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        void Update()
        {
            Initialize(false);
            if (freeze)
            {
                return;
            }
            m_State.Update(Time.deltaTime * timeScale);
            m_Skeleton.UpdateWorldTransform();
        }
    }

    internal static class SkeletonFactory
    {
        internal static Skeleton NewSkeleton(SkeletonDataAsset asset, string initialSkinName)
        {
            SkeletonData data = asset != null ? asset.GetSkeletonData(false) : null;
            // A missing asset gives an empty skeleton here, so the renderer always counts as
            // valid; spine-unity's renderer instead stays invalid and keeps no skeleton.
            Skeleton skeleton = new Skeleton(data ?? new SkeletonData());
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
            {
                skeleton.SetSkin(initialSkinName);
            }
            return skeleton;
        }
    }

    public static class SkeletonExtensions
    {
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
        {
            return spineGameObjectTransform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0f));
        }

        public static void SetColor(this Slot slot, Color color)
        {
            slot.r = color.r;
            slot.g = color.g;
            slot.b = color.b;
            slot.a = color.a;
        }
    }
}
