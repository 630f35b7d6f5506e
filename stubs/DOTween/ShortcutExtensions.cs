// Replacement of DOTween's shortcut extensions on Transform and TMP_Text (the TMP module's DOFade), and DOKill by target.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            To(target, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        /// <summary>Kicks the scale by 'punch' and lets it spring back to where it was: 'vibrato' swings that shrink to nothing
        /// by the end; 'elasticity' (0..1) is how far the swings go past the start on the way back.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int swings = Math.Max(1, vibrato);
            float back = Mathf.Clamp01(elasticity);
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, (start, t) =>
            {
                if (t >= 1f) return start;
                float wave = (float)Math.Sin(t * swings * Math.PI);
                if (wave < 0f) wave *= back;
                return start + punch * (wave * (1f - t));
            }, duration);
        }

        /// <summary>Fades the text's colour alpha to 'endValue'.</summary>
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration) => Fade(target, endValue, duration);

        internal static Tweener Fade(Graphic target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; },
                (start, t) => t >= 1f ? endValue : Mathf.LerpUnclamped(start, endValue, t), duration);

        /// <summary>Kills the running tweens whose target is this object, with no callbacks; returns how many.</summary>
        public static int DOKill(this Component target) => Tween.KillByTarget(target);

        private static Tweener To(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(target, getter, setter, (start, t) => t >= 1f ? endValue : Vector3.LerpUnclamped(start, endValue, t), duration);

        private static Tweener To(object target, Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(target, getter, setter, (start, t) => t >= 1f ? endValue : Mathf.LerpUnclamped(start, endValue, t), duration);
    }
}
