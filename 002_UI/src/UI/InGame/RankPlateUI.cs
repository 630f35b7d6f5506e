/*
 * One leaderboard row: a name and percentage plate, plus a separate background that follows it at
 * a fixed offset. MoveTo starts a time-based slide that UpdateSystem drives. A target requested
 * during a slide is stored and taken up when that slide ends. The plate therefore chains slides
 * until it rests on the latest target, then leaves the update loop.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using TMPro;
using UnityEngine;
using UpdateSys;
using Utility;

namespace UI.InGame
{
	public class RankPlateUI : MonoBehaviour, IUpdatable
    {
        #region Editor Interface
        [SerializeField] private RectTransform m_Root;
        [SerializeField, RequireInput] private RectTransform _background;
        [SerializeField, Auto] private GameObject _backgroundGO;
        [SerializeField] private Vector2 _backgroundOffset;
        [FoldOutStart("Texts", 5)]
        [SerializeField] private TMP_Text _percentageText;
        [SerializeField] private TMP_Text _playerText;
        [FoldOutStart("Components", 5), FoldOutEnd, SerializeField, RootOnly]
        private RectTransform _rectTransform;


        [FoldOutEnd, SerializeField] private List<TMP_Text> _textsToColor = new List<TMP_Text>();
        #endregion

        private string _playerName = "";
        private bool _moving;
        private Vector3 _movementStartPos;
        private Vector3 _movementEndPos;
        private float _movementStartTime;
        private float _moveDuration;
        private const string EllipsisOverflow = "...";
        private Vector2 _desiredPos;

        public Vector2 Position
        {
            get { return m_Root.anchoredPosition; }
            set { 
                // Moves the plate and its background together, keeping _backgroundOffset between
                // them.
                m_Root.anchoredPosition = value;
                _background.anchoredPosition = value + _backgroundOffset;
            }
        }

        public Vector2 Size => _rectTransform.rect.size;
        
        private void OnDisable()
        {
            // Takes the plate out of the update loop while it is disabled.
            UpdateSystem.StopUpdate(this);
        }

        public void SetName(string playerName)
        {
            // Names of 10 or more characters are cut; a 12-character name shows its first 9
            // characters followed by "...".
            if (playerName.Length >= 10)
            {
                playerName = playerName.Substring(0, 9) + EllipsisOverflow;
            }
            _playerName = playerName;
        }

        public void MoveTo(Vector2 pos, float duration)
        {
            _desiredPos = pos;
            // While a slide is running, only _desiredPos changes; DoMovement retargets to it when
            // the current slide finishes.
            if (Position == pos || _moving)
                return;
            _moving = true;
            _moveDuration = duration;
            _movementStartPos = m_Root.anchoredPosition;
            _movementEndPos = pos;
            // Time.time makes the slide follow scaled game time.
            _movementStartTime = Time.time;
            UpdateSystem.StartUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            DoMovement();
        }

        private void DoMovement()
        {
            // Vector3.Lerp clamps the ratio, so an overshoot on the last frame lands exactly on
            // the end. With a duration of 0.5 and 0.25 seconds elapsed, the ratio is 0.5 and the
            // plate sits halfway.
            float ratio = (Time.time - _movementStartTime) / _moveDuration;
            Position = Vector3.Lerp(_movementStartPos, _movementEndPos,ratio);
            if (ratio >= 1)
            {
                // A newer target arrived mid-slide, so a fresh slide of the same duration starts
                // from the current spot.
                if (_desiredPos != Position)
                {
                    _movementStartPos = Position;
                    _movementEndPos = _desiredPos;
                    _movementStartTime = Time.time;
                }
                else
                {
                    UpdateSystem.StopUpdate(this);
                    _moving = false;
                }
            }
        }
        public void UpdateScore(double value)
        {
            // The name text is refreshed together with the score, so SetName only shows after the
            // next UpdateScore.
            _percentageText.text = value >= 100 ? "100%" : value.GetPercentageString();
            _playerText.text = _playerName;
        }

        public void SetColor(Color c)
        {
            foreach (TMP_Text tmp in _textsToColor)
            {
                tmp.SetUnderlayOutlineColor(c);
            }
        }

        public void SetActive(bool bActive)
        {
            m_Root.gameObject.SetActive(bActive);
            _backgroundGO.SetActive(bActive);
            if (!bActive)
            {
                // Clearing _moving lets the next MoveTo start a new slide once the plate is shown
                // again.
                _moving = false;
            }
        }
    }
}
