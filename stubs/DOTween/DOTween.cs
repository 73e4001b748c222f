// Stand-in for the DOTween tween library (DG.Tweening): each tween moves a value linearly from where
// it is when the tween is made to the end value over the duration, in the player loop's tween step.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
    }

    // Runs the tweens: a tween stops once it has reached its end or when its target is destroyed.
    public static class DOTween
    {
        private static List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            PlayerLoop.TweenUpdate += Update;
        }

        internal static Tweener Start(UnityEngine.Object target, float duration, Action<float> apply)
        {
            Tweener tween = new Tweener { target = target, duration = duration, apply = apply };
            if (duration <= 0f)
            {
                apply(1f);
            }
            else
            {
                tweens.Add(tween);
            }
            return tween;
        }

        private static void Update(float deltaTime)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                float t = Mathf.Clamp01(tween.elapsed / tween.duration);
                tween.apply(t);
                if (t >= 1f)
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.Start(target, duration, t =>
            {
                Color color = target.color;
                color.a = Mathf.Lerp(start, endValue, t);
                target.color = color;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return DOTween.Start(target, duration, t =>
            {
                target.alpha = Mathf.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Start(target, duration, t =>
            {
                target.position = Vector3.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.position.x;
            return DOTween.Start(target, duration, t =>
            {
                Vector3 position = target.position;
                position.x = Mathf.Lerp(start, endValue, t);
                target.position = position;
            });
        }

        // Turns the shortest way from the current rotation to the one the Euler angles give.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = target.rotation;
            Quaternion end = Quaternion.Euler(endValue);
            return DOTween.Start(target, duration, t =>
            {
                target.rotation = Quaternion.Slerp(start, end, t);
            });
        }
    }
}
