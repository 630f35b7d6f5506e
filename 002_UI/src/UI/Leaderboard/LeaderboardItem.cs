/*
 * A pooled scroller cell for one leaderboard row. It shows the rank, the name, an optional score
 * and an opacity, and it exposes its RectTransform so other code can read or force its position.
 */
using EditorExtensions.Attributes;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using Utility;

namespace UI.Leaderboard
{
    public class LeaderboardItem : EnhancedScrollerCellView
    {
        [SerializeField, RequireInput]
        private RectTransform _rt = default;
        [SerializeField, RequireInput]
        private CanvasGroup _cg = default;

        [Space]
        [SerializeField, RequireInput]
        private TMP_Text _positionText = default;
        [SerializeField, RequireInput]
        private TMP_Text _playerNameText = default;
        [SerializeField, RequireInput]
        private GameObject _scoreTextGO = default;
        [SerializeField, RequireInput]
        private TMP_Text _scoreText = default;

        /// <summary>
        /// SetActive switches this stored object rather than the component's own gameObject
        /// property.
        /// </summary>
        [SerializeField, HideInInspector]
        private GameObject _gameObject = default;

        public Vector3 Position { get { return _rt.position; } }
        public Transform Transform { get { return _rt; } }

        public void ForceSetRTPos(Vector3 position)
        {
            _rt.position = position;
        }

        public void SetData(LeaderboardDisplayData data)
        {
            _positionText.text = StringCache.CachedString(data.Position);
            _playerNameText.text = data.Name;
            bool showScore = data.ShowScore;
            // The score text is rewritten only when shown, so a hidden score keeps its old text
            // while its object is off.
            if (showScore)
            {
                _scoreText.text = StringCache.CachedString(data.Score);
            }
            _scoreTextGO.SetActive(showScore);

            // Opacity comes from the data on every call, so a reused cell takes on the alpha of
            // its new row.
            SetAlpha(data.CanvasAlpha);
        }

        public void SetAlpha(float alpha)
        {
            _cg.alpha = alpha;
        }

        public void SetActive(bool state)
        {
            _gameObject.SetActive(state);
        }
    }
}
