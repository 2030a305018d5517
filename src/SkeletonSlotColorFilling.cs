/*
 * Applies a color to each listed slot of the attached skeleton. While editing it runs on every
 * editor Update; in play mode it runs once on enable, then each frame only while the update flag
 * is set.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(SkeletonAnimation))]
[ExecuteInEditMode]
public class SkeletonSlotColorFilling : MonoBehaviour
{
    [System.Serializable]
    public class SlotNameAndColor
    {
        public string slotName;
        public Color color = Color.white;
    }
    public bool update;
    SkeletonAnimation skeletonAnimation;
    public SlotNameAndColor[] filledSlots;

    void OnEnable()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (Application.isPlaying)
            UpdateSlotColors();
    }
    void Update()
    {
        if (!Application.isPlaying || update)
        {
            UpdateSlotColors();
        }
    }


    public void UpdateSlotColors()
    {
        // Returns early when there is no skeleton or the list is empty.
        if (skeletonAnimation == null || skeletonAnimation.skeleton == null || filledSlots == null || filledSlots.Length <= 0)
            return;

        for (int i = 0; i < filledSlots.Length; i++)
        {
            // Slots whose names are not found are skipped without error.
            if (skeletonAnimation.skeleton.FindSlot(filledSlots[i].slotName) != null)
            {
                skeletonAnimation.skeleton.FindSlot(filledSlots[i].slotName).SetColor(filledSlots[i].color);
            }
        }
    }
}
