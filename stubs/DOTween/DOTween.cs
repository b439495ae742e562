// Stand-in for the DOTween tweening library: moves, rotations and fades that advance each frame of
// the player loop (in scaled time), ease, and call OnComplete at their end.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        OutSine
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        /// <summary>Advances by dt; true once finished.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            float t = duration <= 0 ? 1f : Math.Min(elapsed / duration, 1f);
            apply(Eased(t));
            return t >= 1f;
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                default: return t;
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.FrameEnd += Update;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween) || !tween.Advance(Time.deltaTime)) continue;
                tweens.Remove(tween);
                if (tween.onComplete != null) tween.onComplete();
            }
        }

        /// <summary>
        /// The complete flag is ignored: matching tweens just stop, with no jump to the end and no
        /// OnComplete, whereas DOTween completes them first; KillAll and DOKill do the same.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return tweens.RemoveAll(t => t.target == targetOrId);
        }

        public static int KillAll(bool complete = false)
        {
            int count = tweens.Count;
            tweens.Clear();
            return count;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return DOTween.Add(new Tween { target = target, duration = duration, apply = t => target.localPosition = Vector3.Lerp(start, endValue, t) });
        }

        /// <summary>
        /// Unlike DOTween, which tweens the world rotation and in Fast mode turns the short way,
        /// this lerps the local Euler angles per axis, so going from 350 to 10 degrees turns back
        /// through 180.
        /// </summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = target.localEulerAngles;
            Vector3 end = mode == RotateMode.LocalAxisAdd ? start + endValue : endValue;
            return DOTween.Add(new Tween { target = target, duration = duration, apply = t => target.localEulerAngles = Vector3.Lerp(start, end, t) });
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.Add(new Tween
            {
                target = target,
                duration = duration,
                apply = t => target.color = new Color(target.color.r, target.color.g, target.color.b, start + (endValue - start) * t)
            });
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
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
}
