using UnityEngine;

namespace CU
{
    /// <summary>
    /// The turning star over a creature whose primary animation is still to be seen.
    /// </summary>
    public class Anim_Star_Rotate_Trigger : MonoBehaviour
    {
        public float showTime = 0.3f;

        private void Start()
        {
            LeanTween.rotateAround(gameObject, Vector3.forward, 360f, 4f).setLoopPingPong(-1);
        }

        public void ShowStar()
        {
            ELLEDEX.Tween.LaunchScale(gameObject, Vector3.one, showTime).setEaseInOutSine();
        }

        public void HideStar()
        {
            ELLEDEX.Tween.LaunchScale(gameObject, Vector3.zero, showTime).setEaseInOutSine();
        }
    }
}
