/*
 * Adds DOTween extension methods. DOFade and DOColor tween an SVGRenderer's color through a getter
 * and setter pair, so each tween step writes the whole color back. DOClickedPunch gives a
 * Transform a short scale punch.
 */
using UnityEngine;
using DG.Tweening;
using ELLEDEX;
using SVGImporter;

namespace DG.Tweening
{
    public static class DOTweenMMExtensions
    {
        public static Tweener DOFade(this SVGRenderer svgRend, float targetAlpha, float duration)
        {
            return DOTween.ToAlpha(() => svgRend.color,
                                          (x) => { svgRend.color = x; },
                                          targetAlpha, duration);
        }

        public static Tweener DOColor(this SVGRenderer svgRend, Color targetColor, float duration)
        {
            return DOTween.To(() => svgRend.color,
                                          (x) => { svgRend.color = x; },
                                          targetColor, duration);
        }
        public static Tweener DOClickedPunch(this Transform transform, float time = .5f)
        {
            // Punch strength is half of Constants.Vectors.One, with vibrato 3 and elasticity 0.
            return transform.DOPunchScale(Constants.Vectors.One * .5f, time, 3, 0);
        }
    }
}
