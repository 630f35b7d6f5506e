/*
 * Shows a floating joystick where a tap lands during a match and points its handle toward the held
 * finger, clamped to a fixed radius. Tap down places the base and the handle, but only shows them
 * when the game is not paused. Tap held moves only the handle. Tap up hides the joystick and
 * restores both parts to their scene positions. Game start enables tap handling, and game over
 * disables it and hides the joystick. Screen points become local points of the two bounding rects.
 */
using Data;
using EditorExtensions.Attributes;
using UI.MainMenu;
using UI.MainMenu.CharacterSelection;
using UI.MainMenu.LevelSelection;
using UI.MainMenu.MatchInstancing;
using UI.MainMenu.MatchMaking;
using UI.MainMenu.PartyRoom.Clients;
using UI.MainMenu.PartyRoom.Profiles;
using UI.MainMenu.Refreshables;
using UI.MainMenu.Roaming;
using UI.MainMenu.Rooms;
using UI.MainMenu.Scoreboard;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI.JoystickInputs
{
    /// <summary>
    /// On screen joystick element.
    /// Handles tap input updates and moves
    /// the joystick and its handle.
    /// </summary>
    public class JoystickUI : MonoBehaviour
    {

        #region Editor Interface
        [FoldOutStart("Components", 5)] 
        [SerializeField, RequireInput] private RectTransform _boundToRect;
        [SerializeField, RequireInput] private Camera _camera;
        [SerializeField, RequireInput] private RectTransform _root;
        [SerializeField, Auto] private GameObject _rootGO;
        [SerializeField, RequireInput] private RectTransform _boundHandleTo;
        [SerializeField, RequireInput] private RectTransform _handleRoot;
        [FoldOutEnd]
        [SerializeField, Auto] private Canvas _rootCanvas;
        [SerializeField] private float _maxRadius = 100;
        #endregion

        #region Private Members
        /// <summary>
        /// Captured in Awake so tap up can restore the scene layout.
        /// </summary>
        private Vector2 _rootDefaultPos;
        private Vector2 _handleDefaultPos;
        private Vector2 _tapStart;
        private Vector2 _currentTapPos;
        private bool _matchRunning;
        private bool _paused;
        #endregion

        #region Unity Events
        private void Awake()
        {
            // update default positions of the throttle and handle
            _rootDefaultPos = _root.anchoredPosition;
            _handleDefaultPos = _handleRoot.anchoredPosition;
            // add event listener responses
            Hub.TapDown.Subscribe(DoTapDown).AddTo(this);
            Hub.TapHeld.Subscribe(DoTapHeld).AddTo(this);
            // Tap up is not gated by the match flag, so its handler always hides and resets the
            // joystick.
            Hub.TapUp.Subscribe(x =>
            {
                ToggleJoystick(false);
                ResetJoystickPosition();
            }).AddTo(this);

            Hub.GameStarted.Subscribe(x =>
            {
                _matchRunning = true;
            }).AddTo(this);
            Hub.GameOver.Subscribe(x =>
            {
                _matchRunning = false;
                ToggleJoystick(false);
            }).AddTo(this);

            // Pause only stops tap down from showing the joystick; positioning and held input
            // still run while paused.
            Hub.PauseStateChanged.Subscribe(x =>
            {
                _paused = x;
            }).AddTo(this);

            ToggleJoystick(false);
        }
        private void ToggleJoystick(bool state)
        {
            _rootGO.SetActive(state);
        }

        private void DoTapDown(Vector2 mousePos)
        {
            if (!_matchRunning)
                return;
            if(!_paused)
                ToggleJoystick(true);
            SetPositionToScreen(mousePos);
            RepositionHandleToDirection(mousePos);
        }

        private void DoTapHeld(Vector2 mousePos)
        {
            if (!_matchRunning)
                return;
            RepositionHandleToDirection(mousePos);
        }
        #endregion

        #region Private Methods

        private void ResetJoystickPosition()
        {

            _root.anchoredPosition = _rootDefaultPos;
            _handleRoot.anchoredPosition = _handleDefaultPos;

        }
        private void SetPositionToScreen(Vector2 screenPos)
        {
            // Places the base at the tap, expressed as a local point of _boundToRect.
            _root.localPosition = ScreenToLocalBounds(_boundToRect,screenPos);
        }

        private void RepositionHandleToDirection(Vector2 currentTapPos)
        {

            // The handle first jumps to the tap point, then ClampHandle pushes it onto the radius
            // circle.
            _handleRoot.localPosition = ScreenToLocalBounds(_boundHandleTo, currentTapPos);
            ClampHandle();
        }

        private void ClampHandle()
        {

            Vector2 origin = _boundHandleTo.position;

            // Direction from the bounding rect's world position to the handle's new world
            // position.
            Vector2 outerPointOffset = (Vector2)_handleRoot.position - origin;

            // The normalized direction times _maxRadius sets the handle exactly _maxRadius from
            // the rect centre, never closer. A tap right on the origin gives a zero direction and
            // leaves the handle at the centre. Example: an offset of (30, 40) with radius 100
            // gives (60, 80).
            Vector2 clampedPos = _handleRoot.rect.center + (outerPointOffset.normalized * _maxRadius);
            _handleRoot.localPosition = clampedPos;
        }

        private Vector2 ScreenToLocalBounds(RectTransform rt,Vector2 screenPos)
        {

            // RectTransformUtility needs a null camera for overlay canvases; other render modes
            // use the assigned camera.
            Camera cam = _rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : _camera;
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPos,cam, out localPos);
            return localPos;
        }


        #endregion
    }
}
