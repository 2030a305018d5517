using CU.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace CU
{
    /// <summary>
    /// The score shown on the maps: the coin counter, bumped for each coin, and the panel that shows
    /// the next costume or sticker when one is unlocked (coins of a minigame reward fly to it).
    /// </summary>
    public class ScoreCanvasController : Singleton<ScoreCanvasController>
    {
        public Text scoreText;
        public RectTransform coinIcon;
        public CanvasGroup unlockCanvasGroup;
        public Image unlockImage;
        public float starsSpeed = 0.5f;
        public float unlockShownTime = 2f;

        private void Start()
        {
            UpdateScore(ScoreManager.Score);
            ScoreManager.OnScoreChanged += UpdateScore;
            PlayerCustomizationData.OnProductUnlocked += OnProductUnlocked;
            if (unlockCanvasGroup)
            {
                unlockCanvasGroup.alpha = 0f;
            }
        }

        private void OnDestroy()
        {
            ScoreManager.OnScoreChanged -= UpdateScore;
            PlayerCustomizationData.OnProductUnlocked -= OnProductUnlocked;
        }

        private void UpdateScore(int score)
        {
            if (scoreText)
            {
                scoreText.text = score.ToString();
            }
        }

        public void PlayCoinAnimation()
        {
            if (coinIcon && !LeanTween.isTweening(coinIcon.gameObject))
            {
                Tween.LaunchScale(coinIcon.gameObject, 1.2f, 0.15f).setLoopPingPong(1).setEaseInOutSine();
            }
        }

        /// <summary>
        /// Shows the next item to buy (null once all are owned: nothing is shown) and hides it again.
        /// </summary>
        private void OnProductUnlocked(PlayerCustomizationElement nextElement)
        {
            if (nextElement == null || unlockCanvasGroup == null)
            {
                return;
            }
            if (unlockImage)
            {
                nextElement.AssignUIImage(unlockImage);
            }
            LeanTween.cancel(unlockCanvasGroup.gameObject);
            unlockCanvasGroup.alpha = 1f;
            Tween.LaunchAlpha(unlockCanvasGroup, 0f, 0.5f).setDelay(unlockShownTime);
        }
    }
}
