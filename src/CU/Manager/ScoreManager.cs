/*
 * Keeps a score and a star count, persisted in PlayerPrefs under "score" and "stars". The static
 * getters return the singleton's values, or read PlayerPrefs when no instance exists. Every change
 * is saved, and the score is clamped at zero while stars are not. OnScoreChanged reports the new
 * score. Start also makes the customization data load from PlayerPrefs, immediately or once it is
 * initialized.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CU.Constants;

namespace CU.Manager
{
    public class ScoreManager : Singleton<ScoreManager>
    {
        public static readonly string kScore = "score";
        public static readonly string kStars = "stars";

        [SerializeField] private int score;
        [SerializeField] private int currentStars;
        
        public static UnityEngine.Events.UnityAction<int> OnScoreChanged;

        // Score Related Content
        public static int Score
        {
            get { return Instance == null ? PlayerPrefs.GetInt(kScore, 0) : Instance.score; }
        }

        public static int Stars
        {
            get { return Instance == null ? PlayerPrefs.GetInt(kStars, 0) : Instance.currentStars; }
        }
		
		private void Start()
        {
            score = PlayerPrefs.GetInt(kScore, 0);
            currentStars = PlayerPrefs.GetInt(kStars, 0);
			
			if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance != null) {
				ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();
			}
			else {
				// Waits for the singleton-initialized event and then reads Instance rather than
				// the event arguments.
				ScriptableObjectAddressable<PlayerCustomizationData>.OnScriptableObjectSingletonInitialized += (instance, found) =>
				{
					ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();
				};
			}
        }

        public void AddScore(int sum)
        {
            score += sum;
            // Stars rise with every addition but are not lowered by subtraction.
            currentStars += sum;
            SaveScore();
            OnScoreChanged?.Invoke(score);
        }

        public void SubstractScore(int substraction)
        {
            score -= substraction;
            SaveScore();
            OnScoreChanged?.Invoke(score);
        }

        public void RestartNumberOfStars()
        {
            // Only stars are reset; the score is kept and re-saved.
            currentStars = 0;
            SaveScore();
        }
        
        /// <summary>
        /// Same effect as SubstractScore.
        /// </summary>
        public void RemoveScore(int substraction)
        {
            SubstractScore(substraction);
        }

        private void SaveScore()
        {
            // Example: score 3, SubstractScore(5) gives −2, which is clamped to 0, saved, and
            // reported as 0.
            score = Mathf.Max(0, score);
            PlayerPrefs.SetInt(kScore, score);
            PlayerPrefs.SetInt(kStars, currentStars);
        }
    }
}
