// Stand-in for DOTween (namespace DG.Tweening), not DOTween itself: only the members that src calls.
// A tween moves its target's value from where it is when it first plays to the end value over its
// duration in game time (linear), advanced by the engine stand-in's frames, and is killed once complete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        public bool active = true;
        public bool playedOnce;
        public float position;
        public TweenCallback onComplete;

        readonly UnityEngine.Object target;
        readonly float duration;
        readonly float end;
        readonly Func<float> getter;
        readonly Action<float> setter;
        float start;
        int loops;

        internal Tween(UnityEngine.Object target, float duration, Func<float> getter, Action<float> setter, float end)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            running.Add(this);
        }

        public bool IsComplete() => loops > 0;

        public int CompletedLoops() => loops;

        internal static void UpdateAll(float deltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                tween.Update(deltaTime);
            }
        }

        void Update(float deltaTime)
        {
            // A tween whose target was destroyed is killed, as DOTween's safe mode does.
            if (setter != null && target == null)
            {
                Kill();
                return;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                start = getter?.Invoke() ?? 0;
            }
            position = Math.Min(position + deltaTime, duration);
            if (position < duration)
            {
                setter?.Invoke(start + (end - start) * position / duration);
                return;
            }
            setter?.Invoke(end);
            loops = 1;
            onComplete?.Invoke();
            Kill();
        }

        void Kill()
        {
            active = false;
            running.Remove(this);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this Image target, float endValue, float duration) =>
            new Tween(target, duration, () => target.color.a, alpha => target.color.a = alpha, endValue);

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tween(target, duration, () => target.alpha, alpha => target.alpha = alpha, endValue);

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            new Tween(target, duration, () => target.anchoredPosition.y, y => target.anchoredPosition.y = y, endValue);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) => new Tween(null, delay, null, null, 0) { onComplete = callback };
    }
}
