/*
 * Steers a harvester around the vertical axis, in degrees. TargetCourse is the wanted heading and
 * fires TargetCourseChanged on every set. RawCourse is the current heading, moved toward the
 * target on each UpdateCourse at a rate based on harvester speed and the turn radius picked in
 * Run. UpdateCourse also rebuilds an allowed course window from nearby walls, and SetCourse drops
 * targets outside that window. Run sets both courses from the current rotation.
 */
using Data.AI;
using EditorExtensions.Attributes;
using Harvesters;
using SignalsFramework;
using UnityEngine;

namespace Core
{
    [RequireComponent(typeof(HarvesterMachine))]
    public class Steerer : MonoBehaviour
    {
        public Signal<float> TargetCourseChanged = new();

        [SerializeField] private float m_ClampedCourse = 0f;
        [SerializeField] private float m_MaxTurnSpeed = 0f;
        [SerializeField] private float m_MinAllowedCourse;
        [SerializeField] private float m_MaxAllowedCourse;

        // for seeking target behavior
        [SerializeField] private float m_MinTurnRadius = 1.0f;
        [SerializeField, Auto] private bool _controlledByPlayer;
        [SerializeField] private float _extraTurningSpeed = 55;

        [FoldOutStart("Components", fontSize: 5, order: 0)] [SerializeField] [RootOnly]
        private HarvesterMachine m_Harvester;

        [FoldOutEnd] [SerializeField] [RootOnly]
        private Transform _transform;

        private float _targetCourse;

        private float TargetCourse
        {
            get => _targetCourse;
            set
            {
                _targetCourse = value;
                TargetCourseChanged.Fire(value);
            }
        }

        private float _rawCourse;

        private float RawCourse
        {
            get => _rawCourse;
            set => _rawCourse = value;
        }

        /// <summary>
        /// NaN never equals any speed, so the first MaxTurnSpeed read always computes a value.
        /// </summary>
        private float m_HarvesterSpeed = float.NaN;

        public float MaxTurnSpeed
        {
            get
            {
                if (m_HarvesterSpeed == m_Harvester.Speed)
                {
                    return m_MaxTurnSpeed;
                }

                m_HarvesterSpeed = m_Harvester.Speed;
                // Speed divided by the circumference of the turn circle: a speed of 6.28 with
                // radius 1 gives about 1. It is recomputed only when the harvester speed changes.
                m_MaxTurnSpeed = m_HarvesterSpeed / (2 * Mathf.PI * m_MinTurnRadius);
                return m_MaxTurnSpeed;
            }
        }

        public float Course => m_ClampedCourse;
        public float MinAllowedCourse => m_MinAllowedCourse;
        public float MaxAllowedCourse => m_MaxAllowedCourse;
        /// <summary>
        /// True when the window is narrower than the full 0 to 360 range that UpdateCourse resets
        /// it to.
        /// </summary>
        public bool HasRestrictions => MinAllowedCourse != 0f || MaxAllowedCourse != 360f;

        public void Run()
        {
            var ctrlSettings = GameConfig.Instance.Controls;
            TargetCourse = RawCourse = _transform.localRotation.eulerAngles.y;
            // Each run picks a random radius; forgetting the cached speed makes MaxTurnSpeed use it.
            m_MinTurnRadius = Random.Range(ctrlSettings.MinTurnRadius, ctrlSettings.MaxTurnRadius);
            m_HarvesterSpeed = float.NaN;
        }

        public void SetWaypoint(Vector3 wp)
        {
            var wishDir = wp - _transform.position;
            var angle = Vector3.SignedAngle(_transform.forward, wishDir, _transform.up);
            // Adds to RawCourse, so the target can go past 360: 350 + 20 gives 370, which the
            // angle functions in UpdateCourse accept. Neither this method nor SetTargetDirection
            // checks the allowed window.
            TargetCourse = RawCourse + angle;
        }

        public void SetTargetDirection(Vector3 direction)
        {
            var angle = Vector3.SignedAngle(_transform.forward, direction, _transform.up);
            TargetCourse = RawCourse + angle;
        }

        /// <summary>
        /// Set new target course
        /// if it lies within the allowed limits
        /// </summary>
        public void SetCourse(float newCourse, bool bForce = false)
        {
            // The comparison runs before normalizing, so -30 is not treated as equal to a target
            // of 330.
            if (newCourse == TargetCourse && !bForce)
            {
                return;
            }

            while (newCourse < 0f)
            {
                newCourse += 360f;
            }

            // -30 becomes 330 and 720 becomes 0, so the window checks see values in [0, 360).
            newCourse %= 360f;
            if (bForce)
            {
                // Forcing ignores the window and snaps the heading at once.
                TargetCourse = newCourse;
                UpdateCourse(TargetCourse, true);
                return;
            }

            // A minimum above the maximum wraps through 0: min 270 with max 90 accepts 270 to 360
            // and 0 to 90. Targets outside the window are dropped and the old target stays.
            if (m_MinAllowedCourse > m_MaxAllowedCourse)
            {
                if (newCourse >= m_MinAllowedCourse && newCourse < 360 ||
                    newCourse >= 0f && newCourse <= m_MaxAllowedCourse)
                {
                    TargetCourse = newCourse;
                }
            }
            else
            {
                if (newCourse >= m_MinAllowedCourse && newCourse <= m_MaxAllowedCourse)
                {
                    TargetCourse = newCourse;
                }
            }
        }

        /// <summary>
        /// Returns bool if course in current limits
        /// </summary>
        public bool IsCourseAllowed(float course)
        {
            if (!HasRestrictions)
            {
                return true;
            }

            if (m_MinAllowedCourse > m_MaxAllowedCourse)
            {
                return course >= m_MinAllowedCourse && course < 360 || course >= 0f && course <= m_MaxAllowedCourse;
            }
            else
            {
                return course >= m_MinAllowedCourse && course <= m_MaxAllowedCourse;
            }
        }

        public void UpdateCourse()
        {
            if (!m_Harvester.IsRunning)
            {
                return;
            }

            // Steers using the window from the previous call, then rebuilds it; SetCourse calls
            // until the next call use the new window.
            UpdateCourse(TargetCourse);
            m_MinAllowedCourse = 0f;
            m_MaxAllowedCourse = 360f;


            // With no walls the window stays at 0 to 360, which HasRestrictions reports as
            // unrestricted.
            if (m_Harvester.NearWalls != null && m_Harvester.NearWalls.HasAny)
            {
                switch (m_Harvester.NearWalls.ToEWallSide())
                {
                    case EWallSide.Top:
                        m_MinAllowedCourse = 90f;
                        m_MaxAllowedCourse = 270f;
                        break;
                    case EWallSide.Right:
                        m_MinAllowedCourse = 180f;
                        // A maximum of 0 below the minimum makes SetCourse and IsCourseAllowed
                        // treat this as the wrapped range 180 to 360, plus 0.
                        m_MaxAllowedCourse = 0f;
                        break;
                    case EWallSide.Bottom:
                        m_MinAllowedCourse = 270f;
                        m_MaxAllowedCourse = 90f;
                        break;
                    case EWallSide.Left:
                        m_MinAllowedCourse = 0f;
                        m_MaxAllowedCourse = 180f;
                        break;
                    case EWallSide.TopLeft:
                        m_MinAllowedCourse = 90f;
                        m_MaxAllowedCourse = 180f;
                        break;
                    case EWallSide.TopRight:
                        m_MinAllowedCourse = 180f;
                        m_MaxAllowedCourse = 270f;
                        break;
                    case EWallSide.BtmLeft:
                        m_MinAllowedCourse = 0f;
                        m_MaxAllowedCourse = 90f;
                        break;
                    case EWallSide.BtmRight:
                        m_MinAllowedCourse = 270f;
                        m_MaxAllowedCourse = 0f;
                        break;
                }
                
            }
        }

        //active course changing
        protected void UpdateCourse(float targetCourse, bool bForce = false)
        {
            if (RawCourse == TargetCourse && !bForce)
            {
                return;
            }

            if (!_controlledByPlayer)
            {
                // Bots turn at a fixed angle rate: with _extraTurningSpeed 55 and MaxTurnSpeed 1,
                // that is about 1.1 degrees in a 0.02 second frame. A player-controlled heading
                // instead closes a fraction of the gap each frame through LerpAngle.
                RawCourse = m_ClampedCourse =
                    bForce
                        ? TargetCourse
                        : Mathf.MoveTowardsAngle(RawCourse, targetCourse, _extraTurningSpeed * MaxTurnSpeed * Time.deltaTime) %
                          360f;
            }
            else
            {
                RawCourse = m_ClampedCourse =
                    bForce
                        ? TargetCourse
                        : Mathf.LerpAngle(RawCourse, targetCourse, MaxTurnSpeed * Time.deltaTime) % 360f;
            }

            // In C# the % operator keeps the sign, so RawCourse can be negative. Only
            // m_ClampedCourse, which Course returns, is moved into [0, 360): -10 becomes 350.
            while (m_ClampedCourse < 0f)
            {
                m_ClampedCourse += 360f;
            }

            m_ClampedCourse %= 360f;
            // Sets the world rotation from RawCourse; Euler accepts negative or large angles.
            transform.rotation = Quaternion.Euler(0, RawCourse, 0);
        }
    }
}
