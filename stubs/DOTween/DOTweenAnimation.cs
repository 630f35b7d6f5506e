// Replacement of DOTween Pro's DOTweenAnimation: an inspector-authored tween, built into 'tween' when the component awakes.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { None, Move, LocalMove, Scale, Fade }

        /// <summary>What is tweened: a Transform for Move/LocalMove/Scale, a Graphic (e.g. a TMP text) for Fade;
        /// when empty, this object's own.</summary>
        public Component target;
        public AnimationType animationType = AnimationType.Scale;
        public Vector3 endValueV3;        // Move, LocalMove, Scale
        public float endValueFloat;       // Fade (alpha)
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;             // -1: endless
        public LoopType loopType = LoopType.Restart;
        public bool autoKill = true;
        public bool autoPlay = true;

        /// <summary>The tween made by the last CreateTween (null before).</summary>
        public Tween tween;

        private void Awake() => CreateTween();

        /// <summary>Builds 'tween' from the authored values, taking the start from the target's current state; it plays
        /// at once if autoPlay is set, else it waits for Play().</summary>
        public void CreateTween()
        {
            Tweener made;
            switch (animationType)
            {
                case AnimationType.Move: made = TargetTransform().DOMove(endValueV3, duration); break;
                case AnimationType.LocalMove: made = TargetTransform().DOLocalMove(endValueV3, duration); break;
                case AnimationType.Scale: made = TargetTransform().DOScale(endValueV3, duration); break;
                case AnimationType.Fade:
                    var graphic = target as Graphic ?? GetComponent<Graphic>();
                    if (graphic == null) return;
                    made = ShortcutExtensions.Fade(graphic, endValueFloat, duration);
                    break;
                default: return;
            }
            made.SetDelay(delay).SetEase(easeType).SetAutoKill(autoKill);
            made.loops = loops == 0 ? 1 : loops;
            made.loopType = loopType;
            if (!autoPlay) made.Pause();
            tween = made;
        }

        private Transform TargetTransform() => target is Transform t ? t : target != null ? target.transform : transform;

        private void OnDestroy()
        {
            tween?.Kill();
            tween = null;
        }
    }
}
