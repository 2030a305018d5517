/*
 * One icon in the bottom menu that enlarges, rises and recolors its shadow when its page becomes
 * the snapper's current page, and shrinks back otherwise. All cells listen to the same page-change
 * event and each compares the new page with its own Index, so only the matching cell asks the
 * planet scroll view to move. A tap moves both the planet scroll view and the snapper to this
 * cell's Index.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using SoundManager = ELLEDEX.SoundManager;

namespace JALRITO
{
    public class GameSelectionBottomMenuCell : MonoBehaviour
    {
        public int Index;

        public Button SelectButton;
        public Image IconImage;

        [SerializeField] RectTransform tweenRectTransform;
        [SerializeField] Image shadowImage;

        [SerializeField] Color32 selectedColor = Color.white;
        [SerializeField] Color32 notSelectedColor = Color.white;

        private GameSelectionScrollView scrollView;
        private HorizontalScrollSnap scrollSnapper;
        private GameSelectionBottomMenu gameSelectionBottomMenu;

        void Start()
        {
            // Without an inspector value the first child is used, so the prefab needs at least one
            // child.
            if (tweenRectTransform == null)
            {
                tweenRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
            }

            // Matches the end state of OnPageChanged without tweening: cell 0 starts selected
            // (full scale, y = 15) and every other cell starts at 0.8 scale.
            if(Index != 0)
            {
                tweenRectTransform.localScale = ELLEDEX.Constants.Vectors.One * 0.8f;
            }
            else
            {
                tweenRectTransform.transform.localPosition = new Vector3(tweenRectTransform.transform.localPosition.x, 15, tweenRectTransform.transform.localPosition.z);
            }


            SelectButton.onClick.AddListener(() => OnButtonClicked());
        }

        public void AssignScrollSnapper(HorizontalScrollSnap scrollSnapper)
        {
            this.scrollSnapper = scrollSnapper;

            if (scrollSnapper)
            {
                // Each call adds another listener, so assigning the same snapper twice makes
                // OnPageChanged run twice per change.
                scrollSnapper.OnSelectionPageChangedEvent.AddListener(OnPageChanged);
            }
        }
        public void AssignScrollViewer(GameSelectionScrollView scrollView)
        {
            this.scrollView = scrollView;
        }

        public void AssignBottomMenu(GameSelectionBottomMenu gameSelectionBottomMenu)
        {
            this.gameSelectionBottomMenu = gameSelectionBottomMenu;
        }

        void OnPageChanged(int index)
        {
            if (index == Index)
            {
                if(tweenRectTransform != null)
                {
                    tweenRectTransform.DOScale(ELLEDEX.Constants.Vectors.One, 0.2f).SetEase(Ease.InOutSine);
                    tweenRectTransform.DOLocalMoveY(15, 0.2f).SetEase(Ease.InOutSine);
                }

                if(shadowImage)
                {
                    shadowImage.DOColor(selectedColor, 0.2f).SetEase(Ease.InOutSine);
                }
                // Drives the planet scroller to match; the scroll view skips its own scroll
                // animation while a planet drag is in progress, which keeps the two scrollers from
                // fighting.
                scrollView.BottomMenuControllerMoveToCell(Index);
            }
            else
            {
                if(tweenRectTransform != null)
                {
                    tweenRectTransform.DOScale(ELLEDEX.Constants.Vectors.One * 0.8f, 0.2f).SetEase(Ease.InOutSine);
                    tweenRectTransform.DOLocalMoveY(0, 0.2f).SetEase(Ease.InOutSine);
                }


                if (shadowImage)
                {
                    shadowImage.DOColor(notSelectedColor, 0.2f).SetEase(Ease.InOutSine);
                }
            }
        }

        void OnButtonClicked()
        {
            SoundManager.Settings.PlayOpenPositivePopupSound();
            scrollView.BottomMenuControllerMoveToCell(this.Index);
            scrollSnapper.GoToScreen(this.Index);
        }
    }
}
