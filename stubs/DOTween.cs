// Small working replacement for DOTween (DG.Tweening), outside code: tweens a float of a target frame
// by frame over a duration, with an ease, a completion callback, Kill and DOKill. Written from its callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, OutBack }

    public delegate void TweenCallback();

    public class Tween
    {
        internal UnityEngine.Object target;
        internal Func<float> getter;
        internal Action<float> setter;
        internal float to, duration, from, elapsed;
        internal bool started;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        /// <summary>Stops the tween; complete sets its end value and runs OnComplete first.</summary>
        public void Kill(bool complete = false)
        {
            if (!DOTween.tweens.Remove(this) || !complete) return;
            setter(to);
            onComplete?.Invoke();
        }

        /// <summary>Moves the value and tells whether the tween has ended.</summary>
        internal bool Advance(float deltaTime)
        {
            if (!started)
            {
                from = getter();
                started = true;
            }
            elapsed += deltaTime;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            setter(from + (to - from) * Evaluate(t));
            return t >= 1f;
        }

        float Evaluate(float t)
        {
            const float overshoot = 1.70158f;
            if (ease != Ease.OutBack) return 1f - (1f - t) * (1f - t);
            t -= 1f;
            return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween To(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var tween = new Tween { target = target, getter = getter, setter = setter, to = endValue, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Each frame; a tween whose target is destroyed is dropped.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target == null)
                {
                    tween.Kill();
                    continue;
                }
                if (tween.Advance(deltaTime)) tween.Kill(true);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static void DOKill(this Component target)
        {
            foreach (Tween tween in DOTween.tweens.ToArray())
                if (tween.target == target) tween.Kill();
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(target, () => target.alpha, alpha => target.alpha = alpha, endValue, duration);
    }
}
