// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: the chained settings, callbacks and Pause/Play.
namespace DG.Tweening
{
    /// <summary>
    /// None of these setters, nor Pause and Play below, checks the tween: a null tween throws here,
    /// while DOTween returns a null or inactive tween unchanged.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.m_AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.m_Target = target;
            return t;
        }

        /// <summary>loops -1 is infinite; a Yoyo loop plays forward then backward, Incremental adds the change each loop.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
            t.m_LoopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t.SetEase(ease, Tween.kDefaultOvershoot, 0f);
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            return t.SetEase(ease, overshoot, 0f);
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.m_Ease = ease;
            t.m_Overshoot = amplitude;
            t.m_Period = period;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnPlay = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            t.SetPlaying(false);
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.SetPlaying(true);
            return t;
        }
    }
}
