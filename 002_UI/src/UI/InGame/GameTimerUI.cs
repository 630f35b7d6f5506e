/*
 * Drives an in-game countdown display. SetTimer stores the full duration and resets the threshold
 * cursor. UpdateTime is then called with the remaining time: it sets the fill ratio and the
 * minutes and seconds texts, and fires one alert per configured threshold. Thresholds are walked
 * in list order through a single index, so they should be listed largest first for each to fire at
 * its own time. An alert writes the threshold as a localized seconds-left message and restarts
 * every listed tween from scratch.
 */
using System.Collections.Generic;
using DG.Tweening;
using EditorExtensions.Attributes;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.InGame
{
	public class GameTimerUI : MonoBehaviour
    {

        #region Editor Interface
        [SerializeField] private Image m_TimerFiller;
        [SerializeField] private TextMeshProUGUI m_LastSecText;
        [SerializeField, Localization.LocaleKeyAttribute] private string _secondsLeftKey = "secondsLeft";
        /// <summary>
        /// Threshold seconds, checked in list order; an entry fires on the first UpdateTime call
        /// whose timeLeft is at or below it.
        /// </summary>
        [SerializeField] private List<int> m_LastSeconds = new List<int>();
        [SerializeField] private List<DOTweenAnimation> m_Animations;
        [FoldOutStart("Texts", 5)]
        [SerializeField] private TMP_Text _minutesText;
        [FoldOutEnd]
        [SerializeField] private TMP_Text _secondsText;
        #endregion

        /// <summary>
        /// Returns 0 when the list is empty or every threshold has passed; UpdateTime checks the
        /// index first, so then no alert fires.
        /// </summary>
        protected float NextThreshold =>
            NextThresholdIndex >= 0 && NextThresholdIndex < m_LastSeconds.Count ? m_LastSeconds[NextThresholdIndex] : 0;


        /// <summary>
        /// Runs one past the last entry, so once every threshold has passed none fires again.
        /// </summary>
        protected int NextThresholdIndex
        {
            get { return m_ShownSecondsIndex; }
            set
            {
                // Clamping keeps the index inside the range that NextThreshold checks, and stops
                // repeated increments from growing beyond Count.
                m_ShownSecondsIndex = Mathf.Clamp(value, 0, m_LastSeconds.Count);
            }
        }

        public void SetTimer(float time)
        {
            _originTime = time;
            m_TimerFiller.fillAmount = 1;
            NextThresholdIndex = 0;
        }

        public void UpdateTime(float timeLeft)
        {
            // At most one threshold fires per call, even if timeLeft dropped below several at
            // once. For example, with thresholds 10, 5, 3 and a first reading of 4, the 10 alert
            // fires now and the 5 alert fires on the next call.
            if (NextThresholdIndex < m_LastSeconds.Count && timeLeft <= NextThreshold)
            {
                ShowThreshold(NextThreshold);
                NextThresholdIndex++;
            }

            // SetTimer must run first, because _originTime starts at 0 and the division would give
            // infinity or NaN.
            m_TimerFiller.fillAmount = timeLeft / _originTime;
            // Example: timeLeft 75.8 gives mins 1 and secs 15, since 75.8 % 60 is 15.8, which
            // floors to 15.
            int mins = Mathf.FloorToInt(timeLeft / 60);
            int secs = Mathf.FloorToInt(timeLeft % 60);
            _minutesText.text = StringCache.CachedDoubleString(mins);
            _secondsText.text = StringCache.CachedDoubleString(secs);
        }

        public void UpdateLastSeconds(float time)
        {
            // Rounds up, so 2.1 seconds reads as 3; the localized suffix is appended straight
            // after the number.
            m_LastSecText.text = StringCache.CachedString(Mathf.CeilToInt(time)) + Locale.GetLocal(_secondsLeftKey, true);
        }

        protected void ShowThreshold(float value)
        {
            UpdateLastSeconds(value);
            m_Animations.ForEach(x =>
            {
                // Rewinding before killing returns the targets to their start state, so each
                // recreated tween plays from the beginning rather than from wherever a previous
                // alert left off.
                x.tween.Rewind();
                x.tween.Kill();
                x.CreateTween();
                x.tween.Play();
            });
        }

        private int m_ShownSecondsIndex = 0;
        private float _originTime = 0;

    }
}
