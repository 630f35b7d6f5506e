using System;
using SignalsFramework;
using UnityEngine;
using UpdateSys;

namespace Tweening
{
    /// <summary>
    /// Tweens its target between two authored states, A and B. DoA/DoB animate over the
    /// duration, ForceA/ForceB snap at once. Reaching a state fires OnAReached/OnBReached with
    /// whether it was forced. Reversing mid-way takes only the part of the duration already run.
    /// </summary>
    public abstract class ABTweener : MonoBehaviour, IUpdatable
    {
        [SerializeField] private float _duration = 0.3f;
        [SerializeField] private AnimationCurve _ease = AnimationCurve.Linear(0, 0, 1, 1);

        private readonly Signal<bool> _aReached = new Signal<bool>();
        private readonly Signal<bool> _bReached = new Signal<bool>();

        /// <summary>
        /// 0 is A, 1 is B.
        /// </summary>
        private float _progress;

        /// <summary>
        /// Carries true when A was reached by ForceA.
        /// </summary>
        public IObservable<bool> OnAReached => _aReached;

        /// <summary>
        /// Carries true when B was reached by ForceB.
        /// </summary>
        public IObservable<bool> OnBReached => _bReached;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// The state being tweened toward, or the state last reached when idle.
        /// </summary>
        public ABState NextState { get; private set; } = ABState.A;

        public void DoA() => Play(ABState.A);

        public void DoB() => Play(ABState.B);

        public void ForceA() => Snap(ABState.A);

        public void ForceB() => Snap(ABState.B);

        /// <summary>
        /// Applies the in-between look: 0 is exactly A, 1 exactly B.
        /// </summary>
        protected abstract void Apply(float t);

        public void OnSystemUpdate(float deltaTime)
        {
            float target = TargetProgress(NextState);
            float step = _duration > 0f ? deltaTime / _duration : 1f;
            _progress = Mathf.MoveTowards(_progress, target, step);

            if (_progress == target)
            {
                Reach(NextState, false);
            }
            else
            {
                Apply(_ease.Evaluate(_progress));
            }
        }

        protected virtual void OnDestroy()
        {
            UpdateSystem.StopUpdate(this);
        }

        private void Play(ABState state)
        {
            NextState = state;

            // Already there: arrives at once, as a tween of no length would.
            if ((!IsRunning && _progress == TargetProgress(state)) || _duration <= 0f)
            {
                _progress = TargetProgress(state);
                Reach(state, false);
                return;
            }

            IsRunning = true;
            UpdateSystem.StartUpdate(this);
        }

        private void Snap(ABState state)
        {
            NextState = state;
            _progress = TargetProgress(state);
            Reach(state, true);
        }

        private void Reach(ABState state, bool forced)
        {
            IsRunning = false;
            UpdateSystem.StopUpdate(this);
            Apply(_ease.Evaluate(_progress));

            if (state == ABState.A)
            {
                _aReached.Fire(forced);
            }
            else
            {
                _bReached.Fire(forced);
            }
        }

        private static float TargetProgress(ABState state) => state == ABState.A ? 0f : 1f;
    }
}
