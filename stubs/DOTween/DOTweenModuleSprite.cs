// Stand-in for DOTween's Sprite module: the SpriteRenderer shortcut the scripts call.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }
    }
}
