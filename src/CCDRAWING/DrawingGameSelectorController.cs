using System.Collections;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace CCDRAWING
{
    /// <summary>
    /// The Drawings main menu: once the catalogue is loaded and compared with the saved one, it
    /// builds a tile per category and the drawing of the week; an opened category shows its
    /// drawings, and back returns to the categories.
    /// </summary>
    public class DrawingGameSelectorController : Singleton<DrawingGameSelectorController>
    {
        public CategoryDrawingSelector categoryPrefab;
        public Transform categoriesParent;
        public DrawingSelectPaintingAndLoadGameScene drawingPrefab;
        public Transform drawingsParent;
        public DrawingSelectPaintingAndLoadGameScene drawingOfTheWeek;
        public GameObject categoriesMenu;
        public GameObject drawingsMenu;
        public Button backButton;

        IEnumerator Start()
        {
            if (backButton != null)
            {
                backButton.onClick.AddListener(CloseDrawingMenu);
            }
            if (drawingsMenu != null)
            {
                drawingsMenu.SetActive(false);
            }

            while (GameManagerAppDrawing.DrawingData == null)
            {
                yield return null;
            }
            DrawingsDataScriptableObject data = GameManagerAppDrawing.DrawingData;
            yield return data.CompareCategoriesSetNewAndSaveToLocalCR();

            for (int i = 0; i < data.categories.Length; i++)
            {
                CategoryDrawingSelector tile = Instantiate(categoryPrefab, categoriesParent);
                tile.Init(data.categories[i]);
            }

            if (drawingOfTheWeek != null)
            {
                drawingOfTheWeek.isDrawingOfTheWeek = true;
                drawingOfTheWeek.Initialize(data.GetDrawingOfTheWeek());
            }
        }

        /// <summary>
        /// Shows the drawings of GameManagerAppDrawing's current category.
        /// </summary>
        public void OpenDrawingMenu()
        {
            CategoryDrawingData category = GameManagerAppDrawing.Instance.CurrentCategory;
            if (category == null)
            {
                return;
            }
            // The list is shown first: each thumbnail starts loading its SVG when initialized,
            // which needs an active object.
            if (categoriesMenu != null)
            {
                categoriesMenu.SetActive(false);
            }
            if (drawingsMenu != null)
            {
                drawingsMenu.SetActive(true);
            }
            for (int i = drawingsParent.childCount - 1; i >= 0; i--)
            {
                Destroy(drawingsParent.GetChild(i).gameObject);
            }
            for (int i = 0; i < category.drawings.Length; i++)
            {
                DrawingSelectPaintingAndLoadGameScene drawing = Instantiate(drawingPrefab, drawingsParent);
                drawing.Initialize(category.drawings[i]);
            }
        }

        public void CloseDrawingMenu()
        {
            GameManagerAppDrawing.Instance.CurrentCategory = null;
            if (drawingsMenu != null)
            {
                drawingsMenu.SetActive(false);
            }
            if (categoriesMenu != null)
            {
                categoriesMenu.SetActive(true);
            }
        }
    }
}
