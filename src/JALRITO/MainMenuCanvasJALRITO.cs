/*
 * Makes the play button pulse without end and, on click, fades into the game selection scene
 * through the shared scenes manager.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ELLEDEX;
using UnityEngine.SceneManagement;

namespace JALRITO
{
    public class MainMenuCanvasJALRITO : MonoBehaviour
    {
        public Button playButton;

        void Start()
        {
            // A yoyo loop with a count of -1 repeats forever: each 0.8 s leg shrinks the button to
            // 75% of its starting scale, and the next grows it back.
            playButton.transform.DOScale(playButton.transform.localScale * 0.75f, 0.8f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            playButton.onClick.AddListener(this.OnPlayButtonClicked);
        }

        private void OnPlayButtonClicked()
        {
            Singleton<ScenesManager>.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, false, true, false);
        }
    }
}
