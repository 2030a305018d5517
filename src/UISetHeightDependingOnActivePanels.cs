using UnityEngine;

/// <summary>
/// Sizes this panel's height to the active panels it wraps (the popup's background): the sum of
/// their heights plus the padding.
/// </summary>
public class UISetHeightDependingOnActivePanels : MonoBehaviour
{
    public RectTransform[] panels = new RectTransform[0];
    public float padding;

    public void UpdateHeight()
    {
        float height = padding;
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != null && panels[i].gameObject.activeSelf)
            {
                height += panels[i].rect.height;
            }
        }
        ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
