/*
 * Bobs a target transform's local Y position along a curve while playing, ticked by UpdateSystem
 * through IUpdatable. StartAnim sets the playing flag and registers. OnDisable unregisters but
 * keeps the flag, so OnEnable resumes the bob.
 */
using EditorExtensions.Attributes;
using UnityEngine;
using UpdateSys;

namespace Animations
{
    public class EngineAnimation : MonoBehaviour, IUpdatable
    {
        [SerializeField] private AnimationCurve _yPos = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField] private float _power = .15f;
        [SerializeField] private float _period = 1f;

        [SerializeField] private Transform _target;
        [SerializeField] private Vector3 _initialLocalPos;

        private float _acc;
        private bool _playingAnim;

        public Transform Target
        {
            get => _target;
            set => _target = value;
        }

        private void OnEnable()
        {
            if (_playingAnim) UpdateSystem.StartUpdate(this);
        }

        private void OnDisable()
        {
            UpdateSystem.StopUpdate(this);
        }

        public void StartAnim()
        {
            // Without a target nothing registers, because PerformAnimation reads _target every
            // tick.
            if (_target == null) return;
            _playingAnim = true;
            UpdateSystem.StartUpdate(this);
        }

        public void StopAnim()
        {
            UpdateSystem.StopUpdate(this);
            _playingAnim = false;
        }

        public void OnSystemUpdate(float dt)
        {
            PerformAnimation(dt);
        }

        private void PerformAnimation(float dt)
        {
            var v = _target.localPosition;
            _acc += dt;
            // Wraps the elapsed time into one period, e.g. period 1, acc 0.9 plus dt 0.2 gives
            // 0.1, then t 0.1.
            _acc = Mathf.Repeat(_acc, _period);
            var t = Mathf.InverseLerp(0, _period, _acc);
            // Offsets from the stored initial Y, not the current Y, so offsets never accumulate; X
            // and Z keep their current values.
            v.y = _initialLocalPos.y + _yPos.Evaluate(t) * _power;
            _target.localPosition = v;
        }
    }
}
