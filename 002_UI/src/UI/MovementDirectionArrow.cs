/*
 * Turns an arrow transform in each late update toward a desired move direction, which the
 * steerer's target-course events and the game-start event set. The direction is kept within
 * _clampAngle degrees on either side of the harvester's forward. The arrow's renderer object is
 * hidden while the direction is near zero. Registration with UpdateSystem follows enable and
 * disable.
 */
using Core;
using Harvesters;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UpdateSys;

namespace UI
{
    public class MovementDirectionArrow : MonoBehaviour, ILateUpdatable
    {
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private HarvesterMachine _harvester;

        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private Steerer _steerer;

        [EditorExtensions.Attributes.FoldOutStart("Components", 5, 0)]
        [FormerlySerializedAs("_adjustTrm")]
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private Transform _arrowTrm;

        [EditorExtensions.Attributes.FoldOutEnd]
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private GameObject _rendererGO;

        [Space]
        [SerializeField]
        private float _clampAngle = 180f;

        [SerializeField]
        private float _moveSpeed = 2;

        private Vector3 _moveDir;

        private void Awake()
        {
            _steerer.TargetCourseChanged.Subscribe(x =>
            {
                // The course is read as degrees about world up: 0 points along world forward (+Z),
                // and 90 along +X.
                _moveDir = (Quaternion.AngleAxis(x, Vector3.up) * Vector3.forward).normalized;
            }).AddTo(this);

            Data.Hub.GameStarted.Subscribe(x =>
            {
                _moveDir = _harvester.Forward;
            }).AddTo(this);
        }

        private void OnEnable()
        {
            UpdateSystem.StartLateUpdate(this);
        }

        private void OnDisable()
        {
            UpdateSystem.StopLateUpdate(this);
        }

        public void OnSystemLateUpdate(float deltaTime)
        {
            UpdateArrow(deltaTime);
        }

        private void ToggleRenderer(bool active)
        {
            _rendererGO.SetActive(active);
        }

        private void UpdateArrow(float deltaTime)
        {
            // _moveDir is zero until one of the two events fires, so the arrow stays hidden until
            // then. The 0.01 limit on squared length means a length of at most 0.1.
            if (_moveDir.sqrMagnitude <= 0.01f)
            {
                ToggleRenderer(false);
                return;
            }

            ToggleRenderer(true);

            var fwd = _harvester.Forward;
            var leftDir = Quaternion.AngleAxis(-_clampAngle, Vector3.up) * fwd;
            var rightDir = Quaternion.AngleAxis(_clampAngle, Vector3.up) * fwd;

            var angle = Vector3.SignedAngle(fwd, _moveDir, Vector3.up);

            // The clamp overwrites _moveDir itself, so the clamped direction persists until the
            // next course event. SignedAngle returns values in [-180, 180], so with the default of
            // 180 only an exact ±180 triggers it. Example: with a clamp of 60 and an angle of -75,
            // _moveDir becomes forward turned by -60 degrees.
            if (angle <= -_clampAngle)
            {
                _moveDir = leftDir;
            }
            else if (angle >= _clampAngle)
            {
                _moveDir = rightDir;
            }

            // MoveTowards shifts the forward vector by at most _moveSpeed * deltaTime units of
            // length, not degrees; with the defaults at 0.02 s that is 0.04 per frame.
            _arrowTrm.forward = Vector3.MoveTowards(_arrowTrm.forward, _moveDir, _moveSpeed*deltaTime);
        }
    }
}
