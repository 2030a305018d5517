/*
 * Builds the row of game icons under the planet scroller and drives it through a
 * HorizontalScrollSnap. The scroll view hands over the game list, and one icon cell is
 * instantiated per entry, with its position as Index. Each cell is wired to the same snapper, the
 * same scroll view and this menu. Because icon order matches data order, a snapper page number
 * equals a data index, so GoToScreen can be called with planet indices directly.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using SoundManager = ELLEDEX.SoundManager;

namespace JALRITO
{
    public class GameSelectionBottomMenu : MonoBehaviour
    {
        public RectTransform rectTransform;
        public List<GameSelectionBottomMenuCell> iconButtons = new List<GameSelectionBottomMenuCell>();

        public GameSelectionBottomMenuCell cellPrefab;
        public HorizontalScrollSnap scrollSnapper;
        public Transform iconsParent;

        public UnityAction<bool, float> OnBottomMenuChangedState;

        public Button openBottomMenuButton;
        public Button goBackButton;
        public Button playButton;

        [SerializeField] float menuOpenTweenTime = 0.4f;
        [SerializeField] float openedBottomMenuPosition = 265f;
        [SerializeField] float closedBottomMenuPosition = -25f;

        [SerializeField] float scaleBottomGroupOpened = 1.5f;
        float scaleBottomGroupClosed = 1f;

        [SerializeField] float positionUpBottomGroupOpened = 50f;
        float positionUpBottomGroupClosed = 50f;


        private void Awake()
        {
            // The serialized icon list is cleared so it tracks only the cells created by
            // AddIconButtonsFromCellInfo.
            rectTransform = GetComponent<RectTransform>();
            iconButtons.Clear();
        }

        void Start()
        {
            if(scrollSnapper == null)
            {
                // Falls back to a snapper on this object or on a parent when none is set in the
                // inspector.
                scrollSnapper = GetComponentInParent<HorizontalScrollSnap>();
            }

            if(goBackButton)
            {
                goBackButton.gameObject.SetActive(false);
            }

            if(playButton)
            {
                playButton.gameObject.SetActive(false);
            }
            NotImplementedLogs.Log("use DOTween");
        }

        public void GoToScreen(int index)
        {
            if(scrollSnapper)
            {
                scrollSnapper.GoToScreen(index);
            }
        }

        public void AddIconButtonsFromCellInfo(List<GameSelectionCellDto> cellData, GameSelectionScrollView scrollView)
        {
            int numIcons = cellData.Count;
            GameSelectionBottomMenuCell cell = null;
            for(int i =0; i < numIcons; ++i)
            {
                cell = Instantiate(cellPrefab);
                cell.Index = i;
                // Each cell subscribes to the snapper's page-change event here, so scrollSnapper
                // must already be resolved when this runs.
                cell.AssignScrollSnapper(scrollSnapper);
                cell.AssignScrollViewer(scrollView);
                cell.AssignBottomMenu(this);

                if (cell.IconImage)
                {
                    cell.IconImage.sprite = cellData[i].IconGameSprite;
                }
                cell.transform.SetParent(iconsParent.transform);
                cell.transform.localScale = ELLEDEX.Constants.Vectors.One;
                // Registering with the snapper makes the cell a page; UpdateLayout after the loop
                // recomputes page positions once for the whole row.
                scrollSnapper.AddChild(cell.gameObject);
                cell.gameObject.SetActive(true);
                iconButtons.Add(cell);
            }

            scrollSnapper.UpdateLayout();
        }
    } 
}
