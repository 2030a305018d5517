/*
 * Makes one button of a difficulty group. A click plays a sound, deselects the listed other
 * buttons, and selects this one. Selecting writes the difficulty to GameManagerAppPuzzles,
 * enlarges the button, shows its background, and pushes its color to the game mode selectors.
 * Start selects the button whose difficulty matches the current one and marks the rest as not
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;

namespace RENVOZO
{
    [RequireComponent(typeof(Button))]
    public class PuzzlesSelectGameDifficultyButton : MonoBehaviour
    {
        public GameDifficulty difficulty;
        public RectTransform selectedBackground;
        public PuzzlesSelectGameDifficultyButton[] otherButtons;
        public PuzzlesSelectGameModeButton[] gameModeSelectors;

        public float difficultySelectedScale = 1.2f;
        public Color difficultyColor = new Color(1, 1, 1, 1);

        public string onClickSound = "puzzles_sfx_ui_back_one_shot_a.ogg";
        public float onClickPitch = 1f;

        private void Start()
        {
            if (Managers.GameManagerAppPuzzles.Instance.CurrentDifficulty == difficulty) SelectDifficulty();
            else SetNotSelected();
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);

            // An unassigned list falls back to every active PuzzlesSelectGameModeButton found in
            // the scene.
            if(gameModeSelectors == null || gameModeSelectors.Length <= 0)
            {
                gameModeSelectors = FindObjectsOfType<PuzzlesSelectGameModeButton>();
            }
        }

        private void OnButtonClicked()
        { 
            ELLEDEX.SoundManager.PlaySound(onClickSound, false).SetPitch(onClickPitch);
            // Only buttons listed in otherButtons are cleared, so the group must list its siblings
            // for just one to stay enlarged.
            for(int i = 0; i < otherButtons.Length; i++)
            {
                otherButtons[i].SetNotSelected();
            }

            SelectDifficulty();
        }

        private void SelectDifficulty()
        {
            Managers.GameManagerAppPuzzles.Instance.CurrentDifficulty = difficulty;

            if (selectedBackground) selectedBackground.gameObject.SetActive(true);
            // Scales by difficultySelectedScale, which is 1.2 by default. SetNotSelected scales
            // back to Constants.Vectors.One.
            transform.localScale = Constants.Vectors.One * difficultySelectedScale;

            for(int i = 0; i < gameModeSelectors.Length; i++)
            {
                gameModeSelectors[i].SetDifficultyFeedback(difficultyColor);
            }

            // As the last sibling, the enlarged button is drawn after its siblings and overlaps
            // them.
            transform.SetAsLastSibling();
        }

        public void SetNotSelected()
        {
            if (selectedBackground) selectedBackground.gameObject.SetActive(false);
            transform.localScale = Constants.Vectors.One;
        }
    }
}
