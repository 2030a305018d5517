// Stand-in for Unity UI Extensions' HorizontalScrollSnap: the active children of the ScrollRect's content are pages one
// view wide, laid out left to right; GoToScreen eases the content to a page, a drag (moved by the ScrollRect) ends on
// the nearest page, and OnSelectionPageChangedEvent fires each time the current page changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        public int StartingScreen;
        public float transitionSpeed = 7.5f;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        ScrollRect m_ScrollRect;
        int m_Screens;
        int m_CurrentPage = -1;
        float m_PageWidth;
        bool m_Lerp;
        bool m_Dragging;
        float m_LerpTarget;

        public int CurrentPage
        {
            get { return m_CurrentPage; }
            private set
            {
                if (value != m_CurrentPage)
                {
                    m_CurrentPage = value;
                    OnSelectionPageChangedEvent.Invoke(value);
                }
            }
        }

        RectTransform Content
        {
            get
            {
                if (m_ScrollRect == null)
                {
                    m_ScrollRect = GetComponent<ScrollRect>();
                }
                return m_ScrollRect != null ? m_ScrollRect.content : null;
            }
        }

        protected override void Start()
        {
            UpdateLayout();
            if (m_CurrentPage < 0 && m_Screens > 0)
            {
                m_CurrentPage = Mathf.Clamp(StartingScreen, 0, m_Screens - 1);
                SetContentX(PositionForPage(m_CurrentPage));
            }
        }

        public void AddChild(GameObject page)
        {
            if (page != null && Content != null)
            {
                page.transform.SetParent(Content, false);
            }
        }

        /// <summary>Counts the pages and places them; the content is sized to span them.</summary>
        public void UpdateLayout()
        {
            RectTransform content = Content;
            if (content == null)
            {
                return;
            }
            RectTransform view = m_ScrollRect.viewport != null ? m_ScrollRect.viewport : transform as RectTransform;
            m_PageWidth = Mathf.Max(1f, view.rect.width);
            m_Screens = 0;
            foreach (Transform child in content)
            {
                RectTransform page = child as RectTransform;
                if (page != null && child.gameObject.activeSelf)
                {
                    page.anchoredPosition = new Vector2(m_Screens * m_PageWidth, page.anchoredPosition.y);
                    m_Screens++;
                }
            }
            if (m_Screens > 0)
            {
                content.anchorMin = new Vector2(0.5f, content.anchorMin.y);
                content.anchorMax = new Vector2(0.5f, content.anchorMax.y);
                content.pivot = new Vector2(0.5f / m_Screens, content.pivot.y);
                content.sizeDelta = new Vector2(m_Screens * m_PageWidth, content.sizeDelta.y);
            }
        }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= m_Screens)
            {
                return;
            }
            m_LerpTarget = PositionForPage(screenIndex);
            m_Lerp = true;
            CurrentPage = screenIndex;
        }

        float PositionForPage(int page)
        {
            RectTransform parent = Content.parent as RectTransform;
            float centre = parent != null ? parent.rect.center.x : 0f;
            return centre - page * m_PageWidth;
        }

        int PageForPosition(float x)
        {
            float centre = PositionForPage(0);
            return Mathf.Clamp(Mathf.RoundToInt((centre - x) / m_PageWidth), 0, m_Screens - 1);
        }

        void SetContentX(float x)
        {
            Content.anchoredPosition = new Vector2(x, Content.anchoredPosition.y);
        }

        void Update()
        {
            if (Content == null || m_Screens == 0)
            {
                return;
            }
            if (m_Dragging)
            {
                CurrentPage = PageForPosition(Content.anchoredPosition.x);
            }
            else if (m_Lerp)
            {
                float x = Mathf.Lerp(Content.anchoredPosition.x, m_LerpTarget, Mathf.Clamp01(transitionSpeed * Time.unscaledDeltaTime));
                m_Lerp = Mathf.Abs(x - m_LerpTarget) > 0.25f;
                SetContentX(m_Lerp ? x : m_LerpTarget);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_Dragging = true;
            m_Lerp = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
            if (m_Screens > 0 && Content != null)
            {
                m_ScrollRect.StopMovement();
                GoToScreen(PageForPosition(Content.anchoredPosition.x));
            }
        }
    }
}
