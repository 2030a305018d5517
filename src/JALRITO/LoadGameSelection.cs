/*
 * Wires the assigned play button so that a click fades out and loads the game selection scene
 * through the shared scenes manager's addressable loader.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace JALRITO
{
    public class LoadGameSelection : MonoBehaviour
    {
        public Button PlayButton;

        void Start()
        {
            this.PlayButton.onClick.AddListener(LoadGameSelectionScene);
        }

        void LoadGameSelectionScene()
        {
            Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_Game_Selection");
        }
    }
}
