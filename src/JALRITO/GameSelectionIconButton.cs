/*
 * Forwards a click on the attached Button to the linked planet cell's OnPressedCell;
 * RequireComponent keeps a Button present, and a click with no cell assigned does nothing.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALRITO
{
    [RequireComponent(typeof(Button))]
    public class GameSelectionIconButton : MonoBehaviour
    {
        public GameSelectionScrollViewCell cell;

        private Button button;

        void Start()
        {
            button = GetComponent<Button>();

            if (button)
            {
                button.onClick.AddListener(() => OnButtonClicked());
            }
        }

        void OnButtonClicked()
        {
            if (cell == null)
            {
                return;
            }
            cell.OnPressedCell();
        }
    } 
}
