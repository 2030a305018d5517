using UnityEngine;

namespace CU
{
    /// <summary>
    /// The black bars drawn over the top and bottom of the screen while a creature plays its primary
    /// animation; each bar grows from zero height.
    /// </summary>
    public class CinematicBars : MonoBehaviour
    {
        public RectTransform topBar;
        public RectTransform bottomBar;
        public float time = 0.5f;

        private static readonly Vector3 kHidden = new Vector3(1f, 0f, 1f);

        private void Awake()
        {
            SetBars(kHidden, false);
        }

        public void ShowCinematicBars()
        {
            SetBars(Vector3.one, true);
        }

        public void HideCinematicBars(bool animate)
        {
            SetBars(kHidden, animate);
        }

        private void SetBars(Vector3 scale, bool animate)
        {
            RectTransform[] bars = { topBar, bottomBar };
            for (int i = 0; i < bars.Length; i++)
            {
                if (bars[i] == null)
                {
                    continue;
                }
                LeanTween.cancel(bars[i].gameObject);
                if (animate)
                {
                    ELLEDEX.Tween.LaunchScale(bars[i].gameObject, scale, time).setEaseInOutSine();
                }
                else
                {
                    bars[i].localScale = scale;
                }
            }
        }
    }
}
