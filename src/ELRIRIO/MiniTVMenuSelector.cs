/*
 * Tab bar with three buttons that switch the mini TV between the music, videos and downloaded
 * menus. On Start it wires the buttons and selects whichever menu the main menu controller
 * currently reports. Selecting a tab enlarges its button, resets the other two to unit scale,
 * moves it to the front and asks the controller to open that menu. Clicking the tab that is
 * already current does nothing. The downloaded tab is only reachable for premium users; for others
 * it opens the full-version tool instead.
 */
using static ELLEDEX.UIManager;
using UnityEngine;
using UnityEngine.UI;

namespace ELRIRIO
{
    public class MiniTVMenuSelector : MonoBehaviour
    {
        [SerializeField] public Button musicButton;
        [SerializeField] public Button videosButton;
        [SerializeField] public Button downloadedButton;

        /// <summary>
        /// Multiplier on unit scale for the selected button. For example, 1.3 draws it 30% larger
        /// while the others stay at 1.
        /// </summary>
        [SerializeField] public float selectedScale = 1.3f;
        
        private void Start()
        {
            musicButton.onClick.AddListener(OnMusicButtonClicked);
            videosButton.onClick.AddListener(OnVideoButtonClicked);
            downloadedButton.onClick.AddListener(OnDownloadButtonClicked);

            // If currentMenu is none of the three cases, no button is highlighted and no menu is
            // opened here.
            MiniTVMenus menuToOpen = MiniTVMainMenuController.Instance.currentMenu;

            switch (menuToOpen)
            {
                case MiniTVMenus.Videos: 
                    OnVideosMenuSelected();
                    break;
                case MiniTVMenus.Music:
                    OnMusicMenuSelected();
                    break;
                case MiniTVMenus.Downloaded:
                    OnDownloadedMenuSelected();
                    break;
            }
        }

        private void OnMusicMenuSelected()
        {
            musicButton.transform.localScale = ELLEDEX.Constants.Vectors.One * selectedScale;
            videosButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            downloadedButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            
            // In a UI hierarchy the last sibling is drawn on top, so the enlarged button overlaps
            // its neighbours.
            musicButton.transform.SetAsLastSibling();
            
            MiniTVMainMenuController.Instance.OpenMusicMenu();
        }
        
        private void OnVideosMenuSelected()
        {
            musicButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            videosButton.transform.localScale = ELLEDEX.Constants.Vectors.One * selectedScale;
            downloadedButton.transform.localScale = ELLEDEX.Constants.Vectors.One;

            videosButton.transform.SetAsLastSibling();
            
            MiniTVMainMenuController.Instance.OpenVideosMenu();
        }
        
        private void OnDownloadedMenuSelected()
        {
            musicButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            videosButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            downloadedButton.transform.localScale = ELLEDEX.Constants.Vectors.One * selectedScale;
            
            downloadedButton.transform.SetAsLastSibling();

            MiniTVMainMenuController.Instance.OpenDownloadedMenu();
        }

        private void OnMusicButtonClicked()
        {
            if (MiniTVMainMenuController.Instance.currentMenu != MiniTVMenus.Music)
            {
                OnMusicMenuSelected();   
            }
        }
        
        private void OnVideoButtonClicked()
        {
            if (MiniTVMainMenuController.Instance.currentMenu != MiniTVMenus.Videos)
            {
                OnVideosMenuSelected();
            }
        }
        
        private void OnDownloadButtonClicked()
        {
            if (MiniTVMainMenuController.Instance.currentMenu != MiniTVMenus.Downloaded)
            {
                // Non-premium users stay on their current tab and are shown the full-version tool
                // instead.
                if (!GameManagerMiniAppVideo.IsPremiumUser())
                {
                    ELLEDEX.UIManager.GetFullVersionTools.Open();
                }
                else
                {
                    OnDownloadedMenuSelected();    
                }
            }
        }
    }
}
