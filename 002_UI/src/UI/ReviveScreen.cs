/*
 * Revive offer window. Each time it starts showing, it colours its elements and starts a countdown
 * of reviveTime seconds, displayed as a draining fill image and as whole seconds of text. The
 * no-thanks button appears once noThanksBtnShowDelay seconds have passed. Pressing revive hides
 * every screen and asks the game manager to revive the player. Timing out or pressing no-thanks
 * hides the controls, tells the game manager to cancel, and hides this screen through UIManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI
{
    public class ReviveScreen : WindowUI
    {
        [SerializeField]
        private float reviveTime = 5;
        [SerializeField]
        private float noThanksBtnShowDelay = 1.5f;

        [SerializeField]
        private GameObject timerRoot;
        [SerializeField]
        private Button reviveBtn;
        [SerializeField]
        private Button noThanksBtn;
        [SerializeField]
        private Image timerImage;
        [SerializeField]
        private TextMeshProUGUI timerText;
        [SerializeField]
        private List<Image> imagesForColorize = new List<Image>();
        [SerializeField] 
        private List<TextMeshProUGUI> outlineTextForColorize;

        [SerializeField]
        private Color _elementsColor;
        

        private float _timerCounter;

        public override EScreenType ScreenType => EScreenType.ReviveScreen;
        protected override void Awake()
        {
            base.Awake();

            // Only the revive button is hooked up here; OnNoThanksBtnClick is public.
            reviveBtn.onClick.AddListener(OnReviveBtnClick);
        }

        /// <summary>
        /// Counts down only while the screen is shown.
        /// </summary>
        private void Update()
        {
            if (!IsActive) return;

            // This uses Unity's Update with Time.deltaTime rather than UpdateSystem, so the
            // countdown follows Time.timeScale.
            _timerCounter -= Time.deltaTime;

            // The fill drains linearly from 1 to 0; for example, 2.5 s left of 5 gives 0.5.
            timerImage.fillAmount = _timerCounter / reviveTime;

            UpdateTimerText();

            if (!noThanksBtn.gameObject.activeSelf)
            {
                // With the defaults of 5 and 1.5, the button appears when the counter reaches 3.5,
                // which is 1.5 s after the start.
                if (_timerCounter <= (reviveTime - noThanksBtnShowDelay))
                {
                    noThanksBtn.gameObject.SetActive(true);
                }
            }

            if (_timerCounter <= 0)
            {
                // CancelRevive asks UIManager to hide this screen. HideScreen hides it only if it
                // is on the stack, and once hidden, IsActive stops further countdown frames.
                CancelRevive();
            }
        }

        public void OnReviveBtnClick()
        {
            Data.Hub.PlayBtnClick.Fire();
            UIManager.HideAllScreens();
            // All screens, this one included, are hidden before the revive request, so this
            // window's Update stops counting from the next frame.
            GM.GameManager.Instance.RevivePlayer();
        }
        public void OnNoThanksBtnClick()
        {
            Data.Hub.PlayBtnClick.Fire();
            timerRoot.SetActive(false);
            reviveBtn.gameObject.SetActive(false);
            noThanksBtn.gameObject.SetActive(false);
            
            CancelRevive();
        }

        private void CancelRevive()
        {
            
            timerRoot.SetActive(false);
            reviveBtn.gameObject.SetActive(false);
            noThanksBtn.gameObject.SetActive(false);
            
            GM.GameManager.Instance.CancelRevive();

            UIManager.HideScreen(EScreenType.ReviveScreen);
        }

        protected override void OnShowBegin()
        {
            base.OnShowBegin();

            Colorize();
            TimerStart();
        }

        private void UpdateTimerText()
        {
            // Rounding up keeps the text from reading 0 while time remains: 0.3 s left shows 1.
            var reviveTimerSeconds = Mathf.CeilToInt(_timerCounter);

            timerText.text = StringCache.CachedString(reviveTimerSeconds);
        }

        private void Colorize()
        {
            for (var i = 0; i < outlineTextForColorize.Count; i++)
            {
                MaterialColorCache.SetUnderlayColor(outlineTextForColorize[i], _elementsColor);
            }

            for (var i = 0; i < imagesForColorize.Count; i++)
            {
                imagesForColorize[i].color = _elementsColor;
            }
        }

        private void TimerStart()
        {
            // The counter is reset on every show, so a reopened screen always starts from the full
            // reviveTime.
            _timerCounter = reviveTime;
            
            timerRoot.SetActive(true);

            reviveBtn.interactable = true;
            noThanksBtn.interactable = true;
            reviveBtn.gameObject.SetActive(true);
            // No-thanks starts hidden; Update reveals it after the delay.
            noThanksBtn.gameObject.SetActive(false);
            
            // Writes the starting text, reviveTime rounded up, so it is correct before the first
            // Update runs.
            UpdateTimerText();
        }
    }
}
