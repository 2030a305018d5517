// Stand-in for DOTween's UI module: the CanvasGroup, Graphic (Image, RawImage, Text) and RectTransform shortcuts.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition, v =>
            {
                target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition.x, x =>
            {
                target.anchoredPosition = new Vector2(snapping ? Mathf.Round(x) : x, target.anchoredPosition.y);
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition.y, y =>
            {
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.Round(y) : y);
            }, endValue, duration).SetTarget(target);
        }
    }
}
