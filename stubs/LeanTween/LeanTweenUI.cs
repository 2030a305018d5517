// Stand-in for LeanTween's alpha calls: a GameObject's SpriteRenderer, UI Graphic or CanvasGroup, and a CanvasGroup.
using UnityEngine;
using UnityEngine.UI;

public static partial class LeanTween
{
    /// <summary>Fades the alpha of the GameObject's SpriteRenderer, else its Graphic, else its CanvasGroup.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        Graphic graphic = gameObject.GetComponent<Graphic>();
        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
        return Push(gameObject.transform, TweenAction.ALPHA, X(to), time, () =>
        {
            if (sprite != null)
            {
                return X(sprite.color.a);
            }
            return X(graphic != null ? graphic.color.a : (group != null ? group.alpha : 1f));
        }, v =>
        {
            if (sprite != null)
            {
                Color c = sprite.color;
                c.a = v.x;
                sprite.color = c;
            }
            else if (graphic != null)
            {
                Color c = graphic.color;
                c.a = v.x;
                graphic.color = c;
            }
            else if (group != null)
            {
                group.alpha = v.x;
            }
        });
    }

    /// <summary>
    /// Unlike Polyglot, which loads a Localization asset from Resources, this stub builds a plain
    /// object, so the fallback language is always English.
    /// </summary>
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Push(canvasGroup.transform, TweenAction.CANVASGROUP_ALPHA, X(to), time, () => X(canvasGroup.alpha), v => canvasGroup.alpha = v.x);
    }
}
