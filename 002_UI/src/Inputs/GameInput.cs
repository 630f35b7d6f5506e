/*
 * Turns a held mouse button or touch into drag vectors measured from where the press began, scaled
 * by a screen-based radius and published through an observable stream. Update drives ManageInput
 * each frame. It calls StartInput on the first held frame, then UpdateInput and NotifyInput on
 * every frame once the hold lasts past the short-swipe duration, and StopInput on release. A
 * release within that duration instead yields one Short event from the release position. Input is
 * accepted only while the game manager reports the GamePlay state, and each started gesture ends
 * with a zero-axis Unknown event.
 */
using System;
using Data;
using GM;
using UniRx;
using UnityEngine;

namespace Inputs
{
    public class GameInput : MonoBehaviour
    {
        [SerializeField] private Vector2 m_ScreenOffset = Vector2.zero;
        [SerializeField] private Vector2 m_InputValues = Vector2.zero;

        [SerializeField] private bool m_NormalizeValues = true;
        [SerializeField] private bool m_InputEnabled;
        [SerializeField] private Vector2 m_deadZone = new Vector2(0.05f, 0.05f);
        [SerializeField] private Vector2 m_InputSizeNorm = new Vector2(0.25f, 0.25f);

        [SerializeField] private Vector3 m_Radius = Vector2.zero;
        private readonly Subject<InputData> _onScreenNormChanged = new Subject<InputData>();

        private InputData _inputData;
        private bool _isMoving;
        private Vector3 _startPoint;
        private Vector3 _currentPoint;

        public IObservable<InputData> GetScreenNormAsObservable()
        {
            return _onScreenNormChanged.AsObservable();
        }

        protected float ShortSwipeDuration => GameConfig.Instance == null ? 0f : GameConfig.Instance.Controls.ShortSwipeDuration;

        private float _swipeTime;


        private void Start()
        {
            // For example, a 1080x1920 screen gives 1080 * 0.25 = 270 per axis, so the radius is
            // 135 pixels.
            var size = Mathf.Min(Screen.height, Screen.width) * m_InputSizeNorm;
            m_Radius = size * 0.5f;

            GameManager.Instance.StateChanged.Subscribe(OnGameStateChanged).AddTo(this);
        }

        private void Update()
        {
            ManageInput(Time.deltaTime);
        }

        private void ManageInput(float dt)
        {
            if (Input.GetMouseButton(0) && m_InputEnabled)
            {
                StartInput(Input.mousePosition);
                _swipeTime += dt;
                // With no GameConfig the duration is 0, so every held frame counts as Long and a
                // Short event never occurs.
                if (_swipeTime > ShortSwipeDuration)
                {
                    UpdateInput(Input.mousePosition);
                    NotifyInput(m_InputValues, ESwipeType.Long);
                }
            }
            else
            {
                // This branch runs on release and also when input is disabled mid-hold;
                // Input.mousePosition still holds the last pointer position.
                if (_isMoving && _swipeTime > 0f && _swipeTime <= ShortSwipeDuration)
                {
                    UpdateInput(Input.mousePosition);
                    NotifyInput(m_InputValues, ESwipeType.Short);
                }
    
                StopInput();
            }
        }

        private Vector2 HandleRawInput(Vector2 input)
        {
            input /= m_Radius;

            // For example, an offset of (270, 0) over a radius of 135 gives (2, 0), which is
            // clamped to (1, 0); with normalization off, values can exceed 1.
            if (m_NormalizeValues && input.magnitude > 1f)
            {
                input.Normalize();
            }

            return input;
        }

        private void OnGameStateChanged(GameManager.StateChange data)
        {
            GameState newState = data.newGameState;

            if (newState == GameState.GamePlay)
            {
                m_InputEnabled = true;
            }
            else
            {
                m_InputEnabled = false;
            }
        }

        private void StartInput(Vector2 position)
        {
            if (_isMoving)
            {
                return;
            }
    
            _isMoving = true;
            _startPoint = position;
            
            Hub.TapDown.Fire(position);
        }
    
        private void UpdateInput(Vector2 position)
        {
            if (!_isMoving)
            {
                return;
            }
    
            _currentPoint = position;
            m_ScreenOffset = _currentPoint - _startPoint;
            m_InputValues = HandleRawInput(m_ScreenOffset);

            Hub.TapHeld.Fire(_currentPoint);
        }
    
        private void StopInput()
        {
            m_ScreenOffset = m_InputValues = Vector3.zero;
            _swipeTime = 0f;
            // Only a gesture that actually started sends the closing zero-axis Unknown event and
            // TapUp, so idle frames publish nothing.
            if (_isMoving)
            {
                _isMoving = false;
                _inputData.NormalizedAxis = Vector3.zero;
                _inputData.SwipeType = ESwipeType.Unknown;
                _onScreenNormChanged.OnNext(_inputData);
                Hub.TapUp.Fire();
            }
        }

        private void NotifyInput(Vector3 normalAxis, ESwipeType type)
        {
            // For example, (0.03, 0.06) passes on y alone, while (0.03, 0.04) is dropped.
            if (Mathf.Abs(normalAxis.x) >= m_deadZone.x || Mathf.Abs(normalAxis.y) >= m_deadZone.y)
            {
                _inputData.NormalizedAxis = normalAxis;
                _inputData.SwipeType = type;
                _onScreenNormChanged.OnNext(_inputData);
            }
        }
    }
}
