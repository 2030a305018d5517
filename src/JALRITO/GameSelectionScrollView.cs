/*
 * Runs the planet carousel on top of FancyScrollView and keeps it in step with the bottom icon
 * menu. A selection can come from dragging, from tapping a planet, from the arrow buttons or from
 * the bottom menu. Each path updates context.SelectedIndex and the static CellIndex and, when
 * needed, moves the other control. Init must run once, and UpdateData must supply the list before
 * any drag so that dataCount is set. The selectedFromDrag and isDraggingPlanets flags stop the two
 * controls from re-triggering each other.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using SoundManager = ELLEDEX.SoundManager;

namespace JALRITO
{
    public class GameSelectionScrollView : FancyScrollView<GameSelectionCellDto, GameSelectionScrollViewContext>
    {
        [SerializeField] ScrollPositionController scrollPositionController;
        public Button leftArrow;
        public Button rightArrow;
        public GameSelectionBottomMenu bottomMenu;

        /// <summary>
        /// Static, so the last selected index is shared by every instance and can be read from
        /// other classes.
        /// </summary>
        public static int CellIndex = 0;

        [Header("Read Only")]
        public bool isDraggingPlanets;
        bool m_initialized = false;
        public int dataCount;
        public bool selectedFromDrag = true;
        int m_lastCellIndex = -1;

        private int m_currentPositionIndex = -1;
        private int m_lastPositionIndex = -1;
        void Start()
        {
            // Cells receive this context, and a pressed planet calls back into
            // OnPressedPlanetCell.
            SetContext(new GameSelectionScrollViewContext
            {
                OnPressedCell = OnPressedPlanetCell
            });
        }

        public void Init()
        {
            // The guard keeps a second Init call from adding duplicate listeners.
            if(!m_initialized)
            {
                scrollPositionController.OnBeginDrag.AddListener(SetIsDraggingTrue);
                scrollPositionController.OnEndDrag.AddListener(SetIsDraggingFalse);
                scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
                scrollPositionController.OnUpdatePosition.AddListener(UpdateBottomMenusWhileDraggingPlanets);
                scrollPositionController.OnItemSelected.AddListener(GoToPlanetCell);

                if(Managers.GameSelectionUICanvasJALRITO.Instance != null)
                {
                    bottomMenu = Managers.GameSelectionUICanvasJALRITO.Instance.BottomMenu;
                }

                if(leftArrow)
                {
                    leftArrow.onClick.AddListener(() => GoToPreviousElement());
                }

                if(rightArrow)
                {
                    rightArrow.onClick.AddListener(() => GoToNextElement());
                }

                m_initialized = true;
            }
        }

        void UpdateBottomMenusWhileDraggingPlanets(float t)
        {
            if(isDraggingPlanets)
            {
                // Rounds the continuous scroll position to the nearest slot and reacts only when
                // that slot changes, giving one sound and one selection per slot crossed.
                m_currentPositionIndex = Mathf.RoundToInt(t);
                if (m_currentPositionIndex != m_lastPositionIndex)
                {
                    SoundManager.Settings.PlayOpenPositivePopupSound();

                    int dataIndex;
                    if (t >= -0.5f)
                    {
                        dataIndex = m_currentPositionIndex % dataCount;
                    }
                    else
                    {
                        // C# % keeps the sign of the left operand, so negative slots are shifted
                        // up: with dataCount 5, t = -2.2 gives slot -2, then 5 + (-2) = 3, while t
                        // = -5 gives 5 + 0 = 5, which the next check wraps to 0.
                        dataIndex = Mathf.Abs(dataCount + m_currentPositionIndex % dataCount);
                    }

                    if (dataIndex == dataCount)
                    {
                        dataIndex = 0;
                    }

                    GoToPlanetCell(dataIndex);

                    m_lastPositionIndex = m_currentPositionIndex;
                }
            }
        }

        public void UpdateData(List<GameSelectionCellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();

            dataCount = data.Count;
        }

        public void UpdateBottomMenuPosition(int index)
        {
            if(bottomMenu == null && Managers.GameSelectionUICanvasJALRITO.Instance)
            {
                bottomMenu = Managers.GameSelectionUICanvasJALRITO.Instance.BottomMenu;
            }

            if(bottomMenu)
            {
                bottomMenu.GoToScreen(index);
            }
        }

        public void BottomMenuControllerMoveToCell(int index)
        {
            // Skipped during a drag so that a bottom menu reacting to the drag does not pull the
            // planets away from the finger; the selection still updates.
            if(isDraggingPlanets == false)
            {
                scrollPositionController.ScrollTo(index, 0.4f);
            }

            UpdateContents();
            context.SelectedIndex = index;
        }

        void OnPressedPlanetCell(GameSelectionScrollViewCell cell)
        {
            // Marks the next GoToPlanetCell as not drag driven, so that call will not move the
            // bottom menu a second time.
            selectedFromDrag = false;


            if (isDraggingPlanets == false)
            {
                ScrollTo(cell.DataIndex, 0.4f);
            }

            UpdateBottomMenuPosition(cell.DataIndex);
            context.SelectedIndex = cell.DataIndex;
            CellIndex = cell.DataIndex;
            UpdateContents();
        }

        public void GoToPlanetCell(int cellIndex)
        {
            context.SelectedIndex = cellIndex;
            CellIndex = cellIndex;

            // Moves the bottom menu only for drag-driven selections, and only when the index
            // differs from the previous call; the flag is then reset, so later calls count as drag
            // driven again.
            if (selectedFromDrag && m_lastCellIndex != cellIndex)
            {
                UpdateBottomMenuPosition(cellIndex);
            }

            m_lastCellIndex = cellIndex;
            selectedFromDrag = true;
            UpdateContents();
        }

        public void GoToNextElement()
        {
            selectedFromDrag = false;
            int indexSelect = context.SelectedIndex + 1;
            // With the inherited loop flag on, stepping past the last item wraps to 0; otherwise
            // the index is clamped, so with 5 items and item 4 selected it stays at 4.
            if (loop && indexSelect > cellData.Count - 1)
            {
                indexSelect = 0;
            }
            else
            {
                indexSelect = Mathf.Clamp(indexSelect, 0, cellData.Count - 1);
            }


            if (isDraggingPlanets == false)
            {
                ScrollTo(indexSelect, 0.4f);
            }

            CellIndex = indexSelect;
            context.SelectedIndex = indexSelect;
            UpdateBottomMenuPosition(indexSelect);
        }

        public void GoToPreviousElement()
        {
            selectedFromDrag = false;
            int indexSelect = context.SelectedIndex - 1;
            // Mirror of GoToNextElement: it wraps from 0 to the last item when looping, and clamps
            // at 0 otherwise.
            if (loop && indexSelect < 0)
            {
                indexSelect = cellData.Count - 1;
            }
            else
            {
                indexSelect = Mathf.Clamp(indexSelect, 0, cellData.Count - 1);
            }

            if (isDraggingPlanets == false)
            {
                ScrollTo(indexSelect, 0.4f);
            }

            CellIndex = indexSelect;
            context.SelectedIndex = indexSelect;
            UpdateBottomMenuPosition(indexSelect);
        }

        void ScrollTo(int index, float time)
        {
            SoundManager.Settings.PlayOpenPositivePopupSound();
            // Plays the selection sound before starting each scroll animation that goes through
            // this helper.
            scrollPositionController.ScrollTo(index, 0.4f);
        }

        void SetIsDraggingTrue()
        {
            isDraggingPlanets = true;
        }

        void SetIsDraggingFalse()
        {
            isDraggingPlanets = false;
        }
    } 
}
