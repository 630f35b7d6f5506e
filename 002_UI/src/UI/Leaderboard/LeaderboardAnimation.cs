/*
 * Animates one leaderboard row moving between ranks. AnimateToPosition scales the row up and
 * counts its shown rank from the old value to the new one over the given time, running through the
 * update system until the count ends. CompleteTransition then moves the row to a target transform,
 * and when that move reaches its end the scale tween goes back to A.
 */
using EditorExtensions.Attributes;
using System;
using TMPro;
using Tweening;
using UniRx;
using UnityEngine;
using UpdateSys;
using Utility;

namespace UI.Leaderboard
{
    public class LeaderboardAnimation : MonoBehaviour, IUpdatable
    {
        [SerializeField, RequireInput]
        private TMP_Text _positionText = default;
        [SerializeField, RequireInput]
        private LeaderboardItem _currentItem = default;
        [SerializeField, RequireInput]
        private ABTweener _scaleUpTweener = default;
        [SerializeField, RequireInput]
        private ABMover _toEndPosTweener = default;

        private int _fromPosition;
        private int _toPosition;
        private float _positionAnimDuration;
        private float _positionTweenStartTime;

        private void Awake()
        {
            _toEndPosTweener.OnBReached.Subscribe(x =>
            {
                _scaleUpTweener.DoA();
            }).AddTo(this);
        }

        private void OnDisable()
        {
            UpdateSystem.StopUpdate(this);
        }

        public void AnimateToPosition(int fromPosition, int toPosition, float totalDuration)
        {
            _fromPosition = fromPosition;
            _toPosition = toPosition;
            // Equal ranks start no scale tween and no updates, so the text keeps whatever it
            // showed.
            if (_fromPosition == _toPosition)
            {
                return;
            }
            _scaleUpTweener.DoB();
            _positionTweenStartTime = Time.time;
            _positionAnimDuration = totalDuration;
            UpdateSystem.StartUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            float normalizedTime = (Time.time - _positionTweenStartTime) / _positionAnimDuration;
            normalizedTime = Mathf.Clamp01(normalizedTime);
            // Rounds the rank up during the count; from 120 to 20 at normalized time 0.25, Lerp
            // gives 95.
            int positionValue = Mathf.CeilToInt(Mathf.Lerp(_fromPosition, _toPosition, normalizedTime));
            _positionText.text = StringCache.CachedString(positionValue);
            // Updates stop only after the final, clamped rank has been written.
            if (normalizedTime >= 1)
            {
                UpdateSystem.StopUpdate(this);
            }
        }

        public void CompleteTransition(Transform toPoint)
        {
            _toEndPosTweener.PointB = toPoint;
            _toEndPosTweener.ForceA();
            _toEndPosTweener.DoB();
        }
    }
}
