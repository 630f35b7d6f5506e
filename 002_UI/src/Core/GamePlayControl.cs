/*
 * Turns swipe input into a steering target for the player's harvester, measured relative to the
 * camera's view. Awake wires hub signals that disable the player on the main menu, enable it when
 * the game starts and store the latest camera forward vector, then subscribes to the input stream.
 * Update converts that vector into a yaw offset each frame, overwriting the inspector value of
 * m_ZeroAngleOffset. For each non-zero input, OnAlignedControl moves the current heading into
 * camera space and finds the shortest signed turn toward the swipe bearing. It then limits and
 * scales that turn and converts the result back to world space for TurnTo.
 */
using Data;
using Harvesters;
using Inputs;
using System;
using UnityEngine;
using UniRx;

namespace Core
{
        public class GamePlayControl : MonoBehaviour
        {
                [SerializeField] private GameInput input;
                [SerializeField] private HarvesterMachine player;
                [SerializeField] private DebugCompas m_DebugCompas;

                [SerializeField, Range(-180f, 180f), Tooltip("Rotate whole coordinate system by specified amount degrees")]
                private float m_ZeroAngleOffset;

                /// <summary>
                /// Apart from m_SteerMultiplier, these values are overwritten on each input, so
                /// editing them in the inspector has no lasting effect.
                /// </summary>
                [SerializeField] private float m_SteerMultiplier = 1f, m_ResultAngle, m_PlayerCourse = 0f, m_InputMagnitude, m_DeltaAngle, m_Angle;

                [SerializeField] private bool _showCompass = false;

                /// <summary>
                /// Without a GameConfig instance this is 0, so short swipes produce no turn at all.
                /// </summary>
                protected float ShortAngle => GameConfig.Instance == null ? 0f : GameConfig.Instance.Controls.ShortAngle;

                private Vector3 _camFwd;

                private void Awake()
                {
                        Data.Hub.MainMenuEntered.Subscribe(x => { player.Toggle(false); }).AddTo(this);
                        Data.Hub.GameStarted.Subscribe(x => { player.Toggle(true); }).AddTo(this);
                        Data.Hub.CameraFwdChanged.Subscribe(x => { _camFwd = x; }).AddTo(this);
                        
                        m_DebugCompas.gameObject.SetActive(false);
                        
                        Input.multiTouchEnabled = false;
                        
                        input.GetScreenNormAsObservable().Subscribe(OnUserInput).AddTo(this);
                }

                private void Update()
                {
                        // Projecting onto the ground plane drops the camera's pitch, so only its
                        // yaw around world up becomes the offset.
                        Vector3 proj = Vector3.ProjectOnPlane(_camFwd, Vector3.up);
                        m_ZeroAngleOffset = Vector3.SignedAngle(Vector3.forward, proj, Vector3.up);
                }
                
                private void OnUserInput(InputData data)
                {
                        if (data.NormalizedAxis.sqrMagnitude == 0f)
                                return;

                        OnAlignedControl(data);
                }

                private void OnAlignedControl(InputData data)
                {
                        m_InputMagnitude = data.NormalizedAxis.magnitude;

                        if (m_InputMagnitude > 0f)
                        {
                                // Subtracting the camera yaw puts the heading in the same frame as
                                // the swipe bearing. The loop only lifts negative values into
                                // range and leaves values above 360 for SignedAngle to handle.
                                m_PlayerCourse = player.CurrentDirection - m_ZeroAngleOffset;

                                while (m_PlayerCourse < 0f)
                                        m_PlayerCourse += 360f;

                                m_ResultAngle = CalculateCourseFromInput(data.NormalizedAxis);

                                // Worked example: course 10 and swipe bearing 170 give a signed
                                // turn of 160, which is clamped to 90. With magnitude 0.5 and
                                // multiplier 1 the desired turn is 45, so the target is 55 plus
                                // the camera offset.
                                m_DeltaAngle = Mathf.Clamp(SignedAngle(), -90f, 90f);
                                
                                float desiredAngle = m_DeltaAngle * m_InputMagnitude * m_SteerMultiplier;

                                // Short swipes are limited further: with ShortAngle 20, the 45
                                // from the example above becomes 20, giving a target of 30.
                                if (data.SwipeType == ESwipeType.Short)
                                {
                                        desiredAngle = Mathf.Clamp(desiredAngle, -ShortAngle, ShortAngle);
                                }

                                m_Angle = m_PlayerCourse + desiredAngle;

                                player.TurnTo(m_Angle + m_ZeroAngleOffset);
                        }
                        else
                        {
                                player.TurnTo(player.CurrentDirection);
                        }
                }

                /// <summary>
                /// Returns a clockwise bearing from screen-up: (0,1) gives 0, (1,0) gives 90 (Atan2
                /// 180 minus 90), (0,-1) gives 180 (-90 plus 270) and (-1,0) gives 270. The -90
                /// applies only in the upper-right quadrant, where Atan2(y, -x) lies between 90 and
                /// 180. Rounding to four places and then % 360 keep the result in [0, 360).
                /// </summary>
                private float CalculateCourseFromInput(Vector3 dir)
                {
                        int angle = (dir.x >= 0 && dir.y >= 0) ? -90 : 270;
                        return Convert.ToSingle(Math.Round(Mathf.Atan2(dir.y, -dir.x) * Mathf.Rad2Deg + angle, 4)) % 360;
                }

                private float SignedAngle()
                {
                        // Vector3.SignedAngle returns the shortest turn in -180..180, positive
                        // clockwise seen from above, so a course above 360 or a wrap through 0
                        // still gives the correct turn.
                        return Vector3.SignedAngle(Quaternion.Euler(0f, m_PlayerCourse, 0f) * Vector3.forward,
                                                   Quaternion.Euler(0f, m_ResultAngle, 0f) * Vector3.forward, Vector3.up);
                }
        }
}
