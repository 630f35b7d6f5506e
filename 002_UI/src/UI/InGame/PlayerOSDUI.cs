/*
 * Draws one player's floating plate: a name, coloured graphics, and a progress bar between the
 * owner's previous and next goals, with an optional percentage text. SetData binds a machine and
 * resets the display. UpdateOSD is then called each frame and needs a bound owner, because it
 * reads goals, harvested amount and world position from it. The world position is projected
 * through the camera into an offset on the canvas.
 */
using System;
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Harvesters;
using Spawners;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.InGame
{
    /// <summary>
    /// Player on screen UI
    /// </summary>
    public class PlayerOSDUI : MonoBehaviour
    {
        #region Editor Interface
        [SerializeField] private RectTransform m_Root;
        [SerializeField] private TextMeshProUGUI m_PlayerNameText;
        [SerializeField] private Slider m_ProgressBar;
        [SerializeField] private bool _showPercentage;
        [SerializeField] private Vector2 m_Offset = Vector2.zero;

        [FoldOutStart("Texts", 5), Space]
        [SerializeField] private TMP_Text _percentageText;
        [FoldOutEnd, SerializeField, Auto] private GameObject _percentageTextGO;
        
        [SerializeField] private List<Graphic> m_Colorables = new List<Graphic>();
        #endregion

        private static readonly Vector3 Center = new Vector3(0.5f, 0.5f, 0f);
        private HarvesterMachine _owner;
        private float _minLimit;
        private float _maxLimit;

        /// <summary>
        /// SetLimits turns equal goals into a 0.001 gap, so a collapsed range reads as max level
        /// here.
        /// </summary>
        private bool MaxLevelReached => Math.Abs(_minLimit - _maxLimit) < 0.01f;

        #region Public Methods

        public void SetData(HarvesterMachine harvester)
        {
            Reset();
            _owner = harvester;
            if (_owner != null)
            {
                SetName(HarvesterSpawner.GetPlayerName(harvester));
                SetColor(_owner.Color);
            }
        }

        public void SetName(string pName)
        {
            if (m_PlayerNameText != null)
            {
                m_PlayerNameText.text = pName;
            }
        }

        public void SetLimits(float min, float max)
        {
            // Keeps min strictly below max for the slider; equal goals 5 and 5 become 4.999 and 5.
            min = min >= max ? max - 0.001f : min;
            m_ProgressBar.minValue = min;
            m_ProgressBar.maxValue = max;
            _minLimit = min;
            _maxLimit = max;
        }

        public void SetProgress(float value)
        {
            // At max level the bar is shown full, whatever value is passed in.
            m_ProgressBar.value = MaxLevelReached ? m_ProgressBar.maxValue : value;
            if (!_showPercentage)
            {
                return;
            }
            // The text uses the raw value, not its place within the goal range, and is capped at
            // "100%".
            _percentageText.text = value >= 100 ? "100%" :  StringCache.GetPercentageString(value);
        }

        public void UpdateOSD(Camera cam, RectTransform canvasTrm)
        {
            SetLimits(_owner.PrevGoal, _owner.NextGoal);
            SetProgress((float)_owner.HarvestedAmount);
            // The viewport point is shifted so the screen centre is zero, then scaled by the
            // canvas size. For example, viewport (0.75, 0.5) on an 800x600 canvas gives (200, 0)
            // before m_Offset is added.
            m_Root.anchoredPosition = Vector2.Scale(canvasTrm.sizeDelta, cam.WorldToViewportPoint(_owner.Position) - Center) + m_Offset;
        }

        public void SetActive(bool bActive)
        {
            this.gameObject.SetActive(bActive);
        }

        public void Reset()
        {
            SetName("");
            SetLimits(0, 1);
            SetProgress(0);
            // Shows or hides the percentage text to match _showPercentage each time data is bound.
            _percentageTextGO.SetActive(_showPercentage);
        }

        public void SetColor(Color c)
        {
            foreach (Graphic graphic in m_Colorables)
            {
                graphic.color = c;
            }
            // The name text's outline takes the colour too; the percentage text only does when it
            // is shown.
            m_PlayerNameText.SetUnderlayOutlineColor(c);
            if (!_showPercentage)
            {
                return;
            }
            _percentageText.SetUnderlayOutlineColor(c);
        }
        #endregion
    }
}
