using System;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace JALRITO
{
    /// <summary>
    /// What the hub's carousel shares with its cells: the pressed-cell callback and the selected
    /// index.
    /// </summary>
    public class GameSelectionScrollViewContext
    {
        public Action<GameSelectionScrollViewCell> OnPressedCell;
        public int SelectedIndex;
    }

    /// <summary>
    /// One planet of the hub's carousel: shows its game, looks locked unless the user is
    /// subscribed or the game is free, and starts the game from its play button.
    /// </summary>
    public class GameSelectionScrollViewCell : FancyScrollViewCell<GameSelectionCellDto, GameSelectionScrollViewContext>
    {
        public GameSelectionCellDto data;
        public Image worldImage;
        public Image titleImage;
        public Image playButtonImage;
        public Button button;
        public Color lockedColor = Color.gray;

        private GameSelectionScrollViewContext m_context;
        private bool m_wasSelected;

        void Start()
        {
            if (button != null)
            {
                button.onClick.AddListener(OnPressedCell);
            }
        }

        public override void SetContext(GameSelectionScrollViewContext context)
        {
            m_context = context;
        }

        public override void UpdateContent(GameSelectionCellDto itemData)
        {
            data = itemData;
            if (worldImage != null)
            {
                worldImage.sprite = data.WorldImage;
            }
            if (titleImage != null)
            {
                titleImage.sprite = data.TitleSprite;
            }
            ReloadUIColors();
        }

        public void OnPressedCell()
        {
            if (m_context != null && m_context.OnPressedCell != null)
            {
                m_context.OnPressedCell(this);
            }
        }

        /// <summary>
        /// Ticked by the hub: plays the planet's selected animation when it becomes the selected
        /// one, and its idle animation when it stops being selected.
        /// </summary>
        public void UpdateBehaviour()
        {
            bool selected = data != null && GameSelectionScrollView.CellIndex == data.Index;
            if (selected == m_wasSelected)
            {
                return;
            }
            m_wasSelected = selected;
            if (data.skeleton != null && data.skeleton.AnimationState != null)
            {
                if (selected)
                {
                    data.skeleton.AnimationState.SetAnimation(0, data.selectedAnimation, false);
                    data.skeleton.AnimationState.AddAnimation(0, data.selectedIdleAnimation, true, 0f);
                }
                else
                {
                    data.skeleton.AnimationState.SetAnimation(0, data.idleAnimation, true);
                }
            }
        }

        public void OnPlayButtonClicked()
        {
            if (data == null || GameLoaderJALRITO.Instance == null)
            {
                return;
            }
            bool isDownloaded = data.IsLocalGame || GameLoaderJALRITO.Instance.FoundCachedDataForApp(data.AppBundleName);
            GameLoaderJALRITO.Instance.PreloadGameAndOpenSceneIfAvailable(data, isDownloaded, true);
        }

        public void ReloadUIColors()
        {
            if (data == null)
            {
                return;
            }
            bool unlocked = IAPCarCityWorld.IsSubscribed || data.IsFreeGame;
            Color color = unlocked ? Color.white : lockedColor;
            if (worldImage != null)
            {
                worldImage.color = color;
            }
            if (playButtonImage != null)
            {
                playButtonImage.color = color;
            }
        }
    }
}
