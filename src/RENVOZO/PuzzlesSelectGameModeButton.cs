/*
 * Makes a game mode tile. OnEnable shows the selected puzzle's texture. SetDifficultyFeedback
 * tints the frame and shows the marker for the current difficulty. A click stores this tile's game
 * mode and loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;

namespace RENVOZO
{
    [RequireComponent(typeof(Button))]
    public class PuzzlesSelectGameModeButton : MonoBehaviour
    {
        public GameMode gameMode;
        public RawImage puzzleImage;
        public SVGImporter.SVGImage frameImage;
        public GameObject easy;
        public GameObject medium;
        public GameObject hard;

        public string onClickSound = "puzzles_game_selected.mp3";

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(LoadMainGame);
        }

        private void OnEnable()
        {
            // Falls back to the first RawImage on this object or its children. If there is none,
            // it logs an error and stops before setting a texture.
            if(puzzleImage == null)
            {
                puzzleImage = GetComponentInChildren<RawImage>();
                if(puzzleImage == null)
                {
                    Debug.LogError("Please assign puzzle image for piece: " + gameObject.name, gameObject);
                    return;
                }
            }
            // The texture is refreshed on every enable, so the tile shows the latest selected
            // puzzle. With no selection, it keeps its current texture.
            if (Managers.GameManagerAppPuzzles.Instance != null && Managers.GameManagerAppPuzzles.Instance.SelectedPuzzleTexture != null){
                puzzleImage.texture = Managers.GameManagerAppPuzzles.Instance.SelectedPuzzleTexture;
            }
        }

        /// <summary>
        /// At most one of the three markers is active, the one matching the current difficulty.
        /// Markers that are not assigned are skipped.
        /// </summary>
        public void SetDifficultyFeedback()
        {
            GameDifficulty currentDiff = Managers.GameManagerAppPuzzles.Instance.CurrentDifficulty;
            if (easy) easy.SetActive(currentDiff == GameDifficulty.Easy);
            if (medium) medium.SetActive(currentDiff == GameDifficulty.Medium);
            if (hard) hard.SetActive(currentDiff == GameDifficulty.Hard);
        }

        public void SetDifficultyFeedback(Color color)
        {
            if (frameImage) frameImage.color = color;
            SetDifficultyFeedback();
        }

        private void LoadMainGame()
        {
            // The mode is stored before the scene load starts.
            Managers.GameManagerAppPuzzles.Instance.CurrentGameMode = gameMode;
            ScenesManager.Instance.FadeAndLoadSceneAddressable("Puzzles_Game");
            ELLEDEX.SoundManager.PlaySound(onClickSound, false);
        }
    }
}
