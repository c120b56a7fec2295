// Stand-in for DOTween (DG.Tweening), which is not served: the shortcuts the game calls, moving the value
// over the duration, frame by frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOScale(this Transform target, float endValue, float duration)
        {
            DOScale(target, Vector3.one * endValue, duration);
        }

        public static void DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            Tween(duration, t => target.localScale = Vector3.Lerp(from, endValue, t));
        }

        public static void DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.position.y;
            Tween(duration, t =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, from + (endValue - from) * t, p.z);
            });
        }

        /// <summary>
        /// Progress is linear in elapsed time, unlike DOTween's default OutQuad ease. These
        /// shortcuts also return void rather than a Tweener.
        /// </summary>
        static void Tween(float duration, Action<float> apply)
        {
            float elapsed = 0;
            Engine.Tickers.Add(() =>
            {
                elapsed += Time.deltaTime;
                apply(duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration));
                return elapsed < duration;
            });
        }
    }
}
