// Small working replacement for DOTween (namespace DG.Tweening), written from the game's calls:
// each tween moves its value from where it is when it starts to the end value over the duration,
// frame by frame on scaled time, ends exactly on the end value, and stops when its target is gone.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal Action<float> apply;
        internal float duration, elapsed;
        int loops = 1;
        LoopType loopType;

        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        // Applies the value for the time passed; false once the tween is over.
        internal bool Step(float deltaTime)
        {
            if (target == null)
            {
                return false;
            }
            elapsed += deltaTime;
            if (duration <= 0 || elapsed >= duration * loops)
            {
                apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                return false;
            }
            int cycle = (int)(elapsed / duration);
            float f = elapsed / duration - cycle;
            apply(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - f : f);
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static ShortcutExtensions() => PlayerLoop.Tick += () => tweens.RemoveAll(t => !t.Step(Time.deltaTime));

        static Tween To(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.position;
            return To(target, duration, f => target.position = Vector3.Lerp(from, endValue, f));
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localPosition;
            return To(target, duration, f => target.localPosition = Vector3.Lerp(from, endValue, f));
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            var from = target.localPosition.x;
            return To(target, duration, f => target.localPosition = target.localPosition with { x = Mathf.Lerp(from, endValue, f) });
        }

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var from = target.color.a;
            return To(target, duration, f => target.color = target.color with { a = Mathf.Lerp(from, endValue, f) });
        }

        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var from = target.color;
            return To(target, duration, f => target.color = Color.Lerp(from, endValue, f));
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var from = target.alpha;
            return To(target, duration, f => target.alpha = Mathf.Lerp(from, endValue, f));
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            var from = target.fillAmount;
            return To(target, duration, f => target.fillAmount = Mathf.Lerp(from, endValue, f));
        }
    }
}

// Player.cs imports this namespace; nothing in it is called.
namespace DG.Tweening.Plugins.Core.PathCore
{
}
