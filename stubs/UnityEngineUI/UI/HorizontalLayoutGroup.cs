// Stand-in for Unity UI's HorizontalLayoutGroup: each LateUpdate the active children are placed in a row from left to
// right, `spacing` apart, the row aligned in the group's rectangle by childAlignment (their sizes are left as they are).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class HorizontalLayoutGroup : EventSystems.UIBehaviour
    {
        public float spacing;
        public TextAnchor childAlignment = TextAnchor.UpperLeft;

        protected virtual void LateUpdate()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null)
            {
                return;
            }
            float total = 0f;
            int count = 0;
            foreach (Transform child in transform)
            {
                RectTransform c = child as RectTransform;
                if (c != null && child.gameObject.activeSelf)
                {
                    total += c.rect.width;
                    count++;
                }
            }
            total += spacing * Mathf.Max(0, count - 1);
            Rect r = rt.rect;
            float alignX = (int)childAlignment % 3 * 0.5f;
            float alignY = 1f - (int)childAlignment / 3 * 0.5f;
            float x = r.xMin + (r.width - total) * alignX;
            foreach (Transform child in transform)
            {
                RectTransform c = child as RectTransform;
                if (c == null || !child.gameObject.activeSelf)
                {
                    continue;
                }
                Rect cr = c.rect;
                float y = r.yMin + (r.height - cr.height) * alignY + cr.height * c.pivot.y;
                c.anchoredPosition = new Vector2(x + cr.width * c.pivot.x, y);
                x += cr.width + spacing;
            }
        }
    }
}
