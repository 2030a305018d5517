using DG.Tweening;
using ELLEDEX;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

namespace FENROREX
{
    /// <summary>
    /// Switches the menu between letters and numbers: the outgoing scroller slides out, the
    /// incoming one slides in from the right, and both buttons stay locked until the slide-in
    /// finishes.
    /// </summary>
    public class ABCCanvasSelector : MonoBehaviour
    {
        [Header("References")]
        public Button lettersButton;
        public Button numbersButton;
        public CanvasGroup lettersMenuParent;
        public CanvasGroup numbersMenuParent;
        public UIScrollLooper lettersScroller;
        public UIScrollLooper numbersScroller;
        public GameObject lettersBackgroundParent;
        public SVGRenderer[] letterRenderers;
        public SpriteGradient lettersGradient;
        public GameObject numbersBackgroundParent;
        public SVGRenderer[] numberRenderers;
        public SpriteGradient numbersGradient;
        public Transform[] wheels;

        [Header("Params")]
        public float selectedTargetScale = 1.25f;
        public float wheelsSpeed = 1f;
        public float targetLettersExitAnchoredX = -13603f;
        public float targetNumbersExitAnchoredX = -7603f;
        public string changeMenuSound = "SFX/abc_sfx_select_color_one_shot.ogg";
        public string secondaryChangeMenuSound = "VOX/Troy_Voice_Singing_01.wav";

        enum SelectedABCMenu
        {
            None,
            Letters,
            Numbers
        }

        private SelectedABCMenu m_selectedMenu;
        private Vector3 m_wheelEulers = Vector2.zero;

        private GameObject[] m_lettersLast;
        private GameObject[] m_numbersLast;
        private GameObject m_lastLetter;
        private GameObject m_lastNumber;
        private float m_delay;
        private bool m_tweening;

        private void Start()
        {
            // Start counts as a transition, so the wheels spin at the fixed rate until the first
            // letters slide-in completes.
            m_tweening = true;

            for (int i = 0; i < numberRenderers.Length; i++)
            {
                Color numberColor = numberRenderers[i].color;
                numberColor.a = 0;
                numberRenderers[i].color = numberColor;
            }

            // Numbers are hidden at start so the first SelectLetters only has to fade letters in.
            numbersGradient.SetAlpha(0);

            // None lets the first SelectLetters pass its early return, and it also selects the
            // longer slide-in delay.
            m_selectedMenu = SelectedABCMenu.None;

            // Assumes the letters content has at least 10 children, or the array size below is
            // negative and the constructor throws.
            m_lastLetter = lettersScroller.scrollRect.content.GetChild(lettersScroller.scrollRect.content.childCount - 1).gameObject;
            // Children from index 10 onward are hidden during the slide-in. With 26 children, that
            // gives 16 entries.
            int n = lettersScroller.scrollRect.content.childCount - 10;
            m_lettersLast = new GameObject[n];
            for (int i = 10; i < lettersScroller.scrollRect.content.childCount; i++)
            {
                m_lettersLast[i - 10] = lettersScroller.scrollRect.content.GetChild(i).gameObject;
            }

            m_lastNumber = numbersScroller.scrollRect.content.GetChild(numbersScroller.scrollRect.content.childCount - 1).gameObject;
            // Same split for numbers at index 5, so the content needs at least 5 children.
            n = numbersScroller.scrollRect.content.childCount - 5;
            m_numbersLast = new GameObject[n];
            for (int i = 5; i < numbersScroller.scrollRect.content.childCount; i++)
            {
                m_numbersLast[i - 5] = numbersScroller.scrollRect.content.GetChild(i).gameObject;
            }

            // Called before the listeners are added, so the opening animation cannot be started
            // again by a click.
            SelectLetters();

            numbersButton.onClick.AddListener(SelectNumbers);
            lettersButton.onClick.AddListener(SelectLetters);

        }

        private void Update()
        {
            // While idle, the wheels follow the drag velocity of both scrollers. During a
            // transition they spin at a constant 150 degrees per second.
            if (m_tweening == false)
            {
                m_wheelEulers.z -= (lettersScroller.scrollRect.velocity.x) * wheelsSpeed;
                m_wheelEulers.z -= (numbersScroller.scrollRect.velocity.x) * wheelsSpeed;
            }
            else
            {
                // Subtracting a negative value increases z. Both lines together add 2 × 75 ×
                // deltaTime.
                m_wheelEulers.z -= -Time.deltaTime * 75;
                m_wheelEulers.z -= -Time.deltaTime * 75;
            }

            for (int i = 0; i < wheels.Length; i++)
            {
                wheels[i].eulerAngles = m_wheelEulers;
            }
        }

        private void SelectLetters()
        {
            // Reselecting the current menu would replay the sounds and restart the tweens, so it
            // is ignored.
            if (m_selectedMenu == SelectedABCMenu.Letters) return;
            SoundManager.PlaySound(changeMenuSound, false);
            SoundManager.PlaySoundWithDelay(secondaryChangeMenuSound, 0.2f, true, false);
            m_tweening = true;

            lettersButton.transform.SetAsLastSibling();
            // Coming last among its siblings draws the selected button on top of the other one.
            lettersButton.transform.localScale = ELLEDEX.Constants.Vectors.One * selectedTargetScale;
            numbersButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            // Both buttons stay disabled until OnLettersAreOnScreen, so a second switch cannot
            // start in the middle of a transition.
            lettersButton.interactable = false;
            numbersButton.interactable = false;

            // LETTERS
            float fadeSpeed =  4f;
            lettersBackgroundParent.gameObject.SetActive(true);
            for (int i = 0; i < letterRenderers.Length; i++)
            {
                letterRenderers[i].DOFade(1, fadeSpeed);
            }
            lettersGradient.TweenAlpha(1, fadeSpeed);

            // NUMBERS
            m_delay = m_selectedMenu == SelectedABCMenu.None ? 1f : 0;
            if (m_selectedMenu == SelectedABCMenu.Numbers)
            {
                // Only the first renderer's tween turns the background off. All renderers share
                // the same duration, so they finish together.
                numberRenderers[0].DOFade(0, fadeSpeed).OnComplete(() => { numbersBackgroundParent.gameObject.SetActive(false); });
                for (int i = 1; i < numberRenderers.Length; i++)
                {
                    numberRenderers[i].DOFade(0, fadeSpeed);
                }

                // When the content has been scrolled far enough, children to the right of the last
                // number are wrapped copies, and they are hidden so they do not show during the
                // exit slide.
                if (numbersScroller.scrollRect.content.GetChild(0).position.x > 2420)
                {
                    for (int i = 0; i < numbersScroller.scrollRect.content.childCount; i++)
                    {
                        if (numbersScroller.scrollRect.content.GetChild(i).position.x > m_lastNumber.transform.position.x)
                        {
                            numbersScroller.scrollRect.content.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }

                numbersGradient.TweenAlpha(0, fadeSpeed);
                // The scroll-looper listeners are removed, so the exit tween's movement does not
                // trigger wrapping. InitScroller is expected to add them again.
                numbersScroller.scrollRect.onValueChanged.RemoveAllListeners();
                Vector3 pos = numbersScroller.scrollRect.content.anchoredPosition;
                pos.x += targetNumbersExitAnchoredX;
                // The letters are only initialised once the numbers have finished leaving.
                numbersScroller.scrollRect.content.DOAnchorPos(pos, 2.5f).SetEase(Ease.InQuad).OnComplete(InitLettersScroller);
            }
            else
            {
                InitLettersScroller();
            }
            // Set immediately rather than in a callback, so a repeated call during the transition
            // returns early.
            m_selectedMenu = SelectedABCMenu.Letters;
        }

        private void InitLettersScroller()
        {
            lettersMenuParent.alpha = 0;
            lettersMenuParent.gameObject.SetActive(true);
            numbersMenuParent.gameObject.SetActive(false);
            lettersScroller.InitScroller(MoveInLettersScroller);
            // Dragging is off during the slide-in and is turned back on in OnLettersAreOnScreen.
            lettersScroller.scrollRect.enabled = false;
        }

        private void MoveInLettersScroller()
        {
            for (int i = 0; i < lettersScroller.scrollRect.content.childCount; i++)
            {
                lettersScroller.scrollRect.content.GetChild(i).gameObject.SetActive(true);
            }
            // The trailing items stay hidden while the content slides, so only the first 10 travel
            // in.
            for (int i = 0; i < m_lettersLast.Length; i++)
            {
                m_lettersLast[i].gameObject.SetActive(false);
            }

            Vector3 pos = lettersScroller.scrollRect.content.anchoredPosition;

            // The content is offset 3200 units to the right, then tweened back to its resting
            // position. Alpha is set only after the offset, so the content never shows at the rest
            // position first.
            pos.x += 3200;
            lettersScroller.scrollRect.content.anchoredPosition = pos;
            lettersMenuParent.alpha = 1;
            pos.x -= 3200;
            lettersScroller.scrollRect.content.DOAnchorPos(pos, 2f)
                .SetDelay(m_delay)
                .SetEase(Ease.OutQuad)
                .OnComplete(OnLettersAreOnScreen);
        }

        private void OnLettersAreOnScreen()
        {
            for (int i = 0; i < m_lettersLast.Length; i++)
            {
                m_lettersLast[i].gameObject.SetActive(true);
            }
            lettersScroller.scrollRect.enabled = true;

            lettersButton.interactable = true;
            numbersButton.interactable = true;

            m_tweening = false;
        }

        private void SelectNumbers()
        {
            if (m_selectedMenu == SelectedABCMenu.Numbers) return;
            SoundManager.PlaySound(changeMenuSound, false);
            SoundManager.PlaySoundWithDelay(secondaryChangeMenuSound, 0.2f, true, false);
            m_tweening = true;

            numbersButton.transform.SetAsLastSibling();
            lettersButton.transform.localScale = ELLEDEX.Constants.Vectors.One;
            numbersButton.transform.localScale = ELLEDEX.Constants.Vectors.One * selectedTargetScale;
            lettersButton.interactable = false;
            numbersButton.interactable = false;


            // NUMBERS
            float fadeSpeed = 4f;
            numbersBackgroundParent.gameObject.SetActive(true);
            for (int i = 0; i < numberRenderers.Length; i++)
            {
                numberRenderers[i].DOFade(1, fadeSpeed);
            }
            numbersGradient.TweenAlpha(1, fadeSpeed);

            // LETTERS
            m_delay = m_selectedMenu == SelectedABCMenu.None ? 1f : 0;
            if (m_selectedMenu == SelectedABCMenu.Letters)
            {
                letterRenderers[0].DOFade(0, fadeSpeed).OnComplete(() => { lettersBackgroundParent.gameObject.SetActive(false); });
                for (int i = 1; i < letterRenderers.Length; i++)
                {
                    letterRenderers[i].DOFade(0, fadeSpeed);
                }
                lettersGradient.TweenAlpha(0, fadeSpeed);

                // Same wrap-copy hiding as in SelectLetters, applied to the letters before they
                // exit.
                if (lettersScroller.scrollRect.content.GetChild(0).position.x > 2420)
                {
                    for (int i = 0; i < lettersScroller.scrollRect.content.childCount; i++)
                    {
                        if (lettersScroller.scrollRect.content.GetChild(i).position.x > m_lastLetter.transform.position.x)
                        {
                            lettersScroller.scrollRect.content.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }

                lettersScroller.scrollRect.onValueChanged.RemoveAllListeners();
                Vector3 pos = lettersScroller.scrollRect.content.anchoredPosition;
                pos.x += targetLettersExitAnchoredX;
                lettersScroller.scrollRect.content.DOAnchorPos(pos, 2.5f).SetEase(Ease.InQuad).OnComplete(InitNumbersScroller);
            }
            else
            {
                InitNumbersScroller();
            }
            m_selectedMenu = SelectedABCMenu.Numbers;
        }

        private void InitNumbersScroller()
        {
            numbersMenuParent.alpha = 0;
            numbersMenuParent.gameObject.SetActive(true);
            lettersMenuParent.gameObject.SetActive(false);
            numbersScroller.InitScroller(MoveInNumbersScroller);
            numbersScroller.scrollRect.enabled = false;
        }

        private void MoveInNumbersScroller()
        {
            for (int i = 0; i < numbersScroller.scrollRect.content.childCount; i++)
            {
                numbersScroller.scrollRect.content.GetChild(i).gameObject.SetActive(true);
            }
            for (int i = 0; i < m_numbersLast.Length; i++)
            {
                m_numbersLast[i].gameObject.SetActive(false);
            }

            Vector3 pos = numbersScroller.scrollRect.content.anchoredPosition;

            pos.x += 3200;
            numbersScroller.scrollRect.content.anchoredPosition = pos;
            numbersMenuParent.alpha = 1;
            pos.x -= 3200;
            numbersScroller.scrollRect.content.DOAnchorPos(pos, 2f)
                .SetDelay(m_delay)
                .SetEase(Ease.OutQuad)
                .OnComplete(OnNumbersAreOnScreen);
        }

        private void OnNumbersAreOnScreen()
        {
            for (int i = 0; i < m_numbersLast.Length; i++)
            {
                m_numbersLast[i].gameObject.SetActive(true);
            }
            lettersButton.interactable = true;
            numbersButton.interactable = true;

            numbersScroller.scrollRect.enabled = true;

            m_tweening = false;
        }
    }
}
