// Stand-in for the DOTween tweening library (DG.Tweening): the shortcuts the game calls, stepped linearly once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    public class Tween
    {
        static readonly List<Tween> active = new List<Tween>();

        internal Object target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;

#pragma warning disable CA2255 // The stubs hook themselves into the engine when loaded.
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Engine.TweenStep += Step;
            Engine.SceneCleared += active.Clear;
        }

        /// <summary>Starts a tween that calls apply with the progress, 0 to 1, once a frame.</summary>
        internal static Tweener To(Object target, float duration, Action<float> apply)
        {
            var tween = new Tweener { target = target, duration = duration, apply = apply };
            active.Add(tween);
            return tween;
        }

        static void Step()
        {
            // A copy, so tweens started in OnComplete are kept and run from the next frame.
            foreach (var tween in active.ToArray())
            {
                // A tween on a destroyed object stops silently.
                if (tween.target == null)
                {
                    active.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                bool done = tween.elapsed >= tween.duration - 1e-4f;
                // The progress goes to apply unchanged, so every shortcut moves at an even rate
                // and no SetEase is offered. DOTween eases tweens with Ease.OutQuad unless another
                // ease is set.
                tween.apply(done ? 1f : tween.elapsed / tween.duration);
                if (done)
                {
                    active.Remove(tween);
                    try
                    {
                        tween.onComplete?.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Engine.LogException(ex);
                    }
                }
            }
        }
    }

    public class Tweener : Tween
    {
        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    /// <summary>The shortcuts, each tweening from the value at its start; progress 1 sets the end value exactly.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localScale;
            return Tween.To(target, duration, t => target.localScale = Lerp(from, endValue, t));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.y;
            return Tween.To(target, duration, t =>
            {
                var p = target.localPosition;
                p.y = Lerp(from, endValue, t);
                target.localPosition = p;
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var from = target.localEulerAngles;
            if (mode == RotateMode.Fast)
            {
                // The short way round on each axis; FastBeyond360 turns through the whole angle.
                endValue = from + new Vector3(Shortest(from.x, endValue.x), Shortest(from.y, endValue.y), Shortest(from.z, endValue.z));
            }
            return Tween.To(target, duration, t => target.localEulerAngles = Lerp(from, endValue, t));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);

        /// <summary>Tweens only the alpha of a colour.</summary>
        static Tweener Fade(Object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            float from = get().a;
            return Tween.To(target, duration, t =>
            {
                var c = get();
                c.a = Lerp(from, endValue, t);
                set(c);
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = target.volume;
            return Tween.To(target, duration, t => target.volume = Lerp(from, endValue, t));
        }

        static float Lerp(float a, float b, float t) => t >= 1f ? b : a + (b - a) * t;

        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => t >= 1f ? b : Vector3.LerpUnclamped(a, b, t);

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }
    }
}
