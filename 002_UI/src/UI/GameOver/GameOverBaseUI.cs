/*
 * Base for game-over popups. Awake hides the root, wires the collect button, hides on the hub's
 * HideAllScreens signal and lets the subclass subscribe to its own game-over condition. Show
 * records the level's best percent, fills the harvest panel and shows the collect button before
 * firing Shown and GameOverPopupShown, so listeners see a filled panel. Collecting hides the popup
 * and opens the main menu.
 */
using Core;
using Data;
using EditorExtensions.Attributes;
using GM;
using Localization;
using MoreMountains.NiceVibrations;
using SignalsFramework;
using SIS.Loader;
using TMPro;
using UI.Store;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utility;

namespace UI.GameOver
{
    public abstract class GameOverBaseUI : MonoBehaviour
    {
        [SerializeField]
        [RequireInput]
        protected GameObject _root;

        [Space]
        [SerializeField]
        [RequireInput]
        protected Button _collectBtn;

        [SerializeField]
        [RequireInput]
        protected GOHarvestPanelUI harvestPanelUI;

        [SerializeField]
        [RequireInput]
        protected TMP_Text _titleText;

        [SerializeField]
        protected Color titleUnderlayColor;
  
        [SerializeField, LocaleKey]
        protected string _getKey = "get";

        [SerializeField] 
        protected float showCollectBtnTimeout = 1.5f;
        
        public readonly Signal Shown = new Signal();
        /// <summary>
        /// Tracks visibility so that Hide only acts once per Show.
        /// </summary>
        protected bool IsActive;

        protected abstract void SubscribeToGameOverCondition();

        protected void Awake()
        {
            _root.SetActive(false);

            _collectBtn.onClick.AddListener(OnCollectBtnClick);

            // AddTo(this) ties the subscription to this component's lifetime.
            Hub.HideAllScreens.Subscribe(x => Hide()).AddTo(this);
         
            SubscribeToGameOverCondition();
        }
        
        private void Start()
        {
            // Gets a title material from MaterialColorCache for this colour and text, sets its
            // underlay colour and makes it the title's shared material.
            var localMat = MaterialColorCache.GetUnderlayOutlineInstance(titleUnderlayColor, _titleText);
            localMat.SetColor(RuntimeConsts.ShaderConst.UnderlayColor, titleUnderlayColor);
            
            _titleText.fontSharedMaterial = localMat;
        }
        
        protected void Show()
        {
            IsActive = true;
            _root.SetActive(true);
            SetupInitialState();
            Shown.Fire();
            Hub.GameOverPopupShown.Fire();
        }
        
        protected void Hide()
        {
            // HideAllScreens can fire while the popup is closed; the guard makes that a no-op.
            if (!IsActive)
                return;

            IsActive = false;
            _root.SetActive(false);
        }

        private void SetupInitialState()
        {
            IngameManager manager = IngameManager.Instance;

            // Stores the earned score as the best percent for the current level.
            GameData.SetBestPercentLevel(manager.CurrentLevelId, manager.EarnedScore);

            harvestPanelUI.Init();
            HideRewardMultiplier();
        }
        
        /// <summary>
        /// Only activates the collect button.
        /// </summary>
        private void HideRewardMultiplier()
        {
            _collectBtn.gameObject.SetActive(true);
        }
        
        public void OnCollectBtnClick()
        {
            Hub.PlayBtnClick.Fire();
            
            GotoMainMenu();
        }

        /// <summary>
        /// Hides first so the popup is closed before the main menu opens.
        /// </summary>
        private void GotoMainMenu()
        {
            Hide();
            GameManager.Instance.ShowMainMenu();
        }
    }
}
