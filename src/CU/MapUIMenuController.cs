using UnityEngine;

namespace CU
{
    /// <summary>
    /// The buttons along the top of a map (back, paintshop, score), hidden while a menu covers the map.
    /// </summary>
    public class MapUIMenuController : MonoBehaviour
    {
        public GameObject[] topMenuButtons;

        public void ShowTopMenuButtons()
        {
            for (int i = 0; i < topMenuButtons.Length; i++)
            {
                topMenuButtons[i].SetActive(true);
            }
            if (Singleton<ScoreCanvasController>.Instance)
            {
                Singleton<ScoreCanvasController>.Instance.gameObject.SetActive(true);
            }
        }
    }
}
