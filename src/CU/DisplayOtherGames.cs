/*
 * Hides the other-games panel at start; clicking the icon shows that panel and hides the object
 * carrying this component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CU
{
    public class DisplayOtherGames : MonoBehaviour
    {

        public GameObject OtherGamePanel;
        public Button IconButton;

        void Start()
        {
            OtherGamePanel.SetActive(false);
            IconButton.onClick.AddListener(() => { Debug.Log("click"); OtherGamePanel.SetActive(true); gameObject.SetActive(false); });
        }
    }
}
