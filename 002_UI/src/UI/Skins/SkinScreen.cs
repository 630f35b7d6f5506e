/*
 * Runs the skin selection screen around the harvester preview. Opening or closing swaps this
 * screen's root with the main menu root and fires Hub events that show or hide the preview and the
 * best bar. Each preview-switched event updates the arrows, the name and boost plates and the
 * select button for the centered group. The arrow buttons only fire scroll events; the preview
 * handles them and answers with another preview-switched event. The select button fires a skin
 * change for the centered group, and the open button is shown only for levels up to the last
 * opened one.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Data;
using DG.Tweening;
using Skins;
using TMPro;
using UI.Previews;
using UI.Previews.Skins;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Locale = Localization.Locale;

namespace UI.Skins
{
    public class SkinScreen : PreviewUI
    {
        [SerializeField]
        [RequireInput]
        private GameObject _root;

        [SerializeField]
        [RequireInput]
        private GameObject _mainMenuElementsRoot;

        [Space]
        [SerializeField]
        [RequireInput]
        private Button _openSkinScreenBtn;

        [SerializeField]
        [Auto]
        private GameObject _openScreenBtnGO;
        
        [SerializeField]
        [RequireInput]
        private Button _closeSkinScreenBtn;

        [Space]
        [SerializeField]
        [RequireInput]
        private GameObject _nameGO;

        [SerializeField]
        [RequireInput]
        private TMP_Text _nameText;

        [SerializeField]
        private BoostDescriptionPlate _descPlate;

        [SerializeField]
        [Auto]
        private GameObject _descPlateGO;

        [Space]
        [SerializeField]
        [RequireInput]
        private PreviewArrow _arrowLeft;

        [SerializeField]
        [Auto]
        private Button _arrowLeftBtn;

        [SerializeField]
        [RequireInput]
        private PreviewArrow _arrowRight;

        [SerializeField]
        [Auto]
        private Button _arrowRightBtn;

        [Space]
        [SerializeField]
        [RequireInput]
        private Button _selectBtn;

        [SerializeField]
        [RequireInput]
        private GameObject _selectTextGO;

        [SerializeField]
        [RequireInput]
        private GameObject _selectLockGO;

        [SerializeField]
        [RequireInput]
        private GameObject _selectApplyGO;
        
        [Space]
        [SerializeField]
        private List<Graphic> _setColorsTo = new List<Graphic>();
        [SerializeField]
        private Color _elementsColor;

        /// <summary>
        /// Skin index read from the skin system when the screen opens and reused for cells shown
        /// later.
        /// </summary>
        private int _skinIndex;
        private bool _consumeNext;

        /// <summary>
        /// Group centered in the preview; the select button and the applied check both act on it.
        /// </summary>
        private SkinGroup _currentGroup;
        
        protected override void Init()
        {
            // Starts closed with the main menu visible, the same state Toggle(false) sets.
            _root.SetActive(false);
            _mainMenuElementsRoot.SetActive(true);

            _openSkinScreenBtn.onClick.AddListener(OpenScreen);
            _closeSkinScreenBtn.onClick.AddListener(CloseScreen);
            
            Hub
                .PreviewSkinSwitched
                .Subscribe(x =>
                {
                    SetupArrows(x);
                    // OnCellSelected runs before _currentGroup is set, so the plates update first
                    // and the select state after.
                    OnCellSelected(x);

                    _currentGroup = x.Unlockable as SkinGroup;
                    
                    UpdateSelectBtnState();
                })
                .AddTo(this);

            _arrowLeftBtn.onClick.AddListener(() => { Hub.ScrollSkinPreviewPrev.Fire(); });
            _arrowRightBtn.onClick.AddListener(() => { Hub.ScrollSkinPreviewNext.Fire(); });
            
            _selectBtn.onClick.AddListener(() =>
            {
                // The select state is checked again right after the change event fires.
                Hub.ChangeSkinTo.Fire(_currentGroup, false);
                UpdateSelectBtnState();
            });

            Hub
                .ScrollingToLevel
                .Subscribe(SetupOpenButton)
                .AddTo(this);
        }

        private void OpenScreen()
        {
            // The screen opens on the group and index the skin system reports as current.
            var currentSkinGroup = SkinSystem.CurrentSkinGroup;
            OnSkinChanged(currentSkinGroup, SkinSystem.CurrentSkinIndex);
            
            Toggle(true);
        }

        private void CloseScreen()
        {
            Toggle(false);
        }
        
        private void Toggle(bool state)
        {
            _root.SetActive(state);
            _mainMenuElementsRoot.SetActive(!state);

            // The opened event fires before ShowSkinPreview; the preview's show may then
            // force-snap and fire a preview-switched event that refreshes this screen.
            if (state)
            {
                Hub.SkinScreenOpened.Fire();
                Hub.ShowSkinPreview.Fire();
            }
            else
            {
                Hub.SkinScreenClosed.Fire();
                Hub.HideSkinPreview.Fire();
            }
        }

        private void OnSkinChanged(SkinGroup skinGroup, int index)
        {
            _currentGroup = skinGroup;
            
            _skinIndex = index;
            
            SetupBoost(skinGroup, _elementsColor);
            SetupName(skinGroup, _elementsColor);
            SetupGraphicsColor(_elementsColor);

            UpdateSelectBtnState();
        }

        private void SetupBoost(SkinGroup skinGroup, Color skinColor)
        {
            // The boost plate is shown only for groups that have a boost.
            var hasBoost = skinGroup.HasBoost;

            _descPlateGO.SetActive(hasBoost);
            if (hasBoost)
            {
                _descPlate.SetToBoostData(skinGroup.Boost, skinColor);
            }
        }

        private void SetupName(SkinGroup skinGroup, Color skinColor)
        {
            _nameGO.SetActive(true);
            _nameText.text = Locale.GetLocal(skinGroup.SkinNameKey);
            // The name and the other listed graphics all take the same configured element color.
            _nameText.color = skinColor;
        }

        private void SetupGraphicsColor(Color color)
        {
            foreach (var graphicMain in _setColorsTo)
            {
                graphicMain.color = color;
            }
        }

        protected void HidePlates()
        {
            _descPlateGO.SetActive(false);
            _nameGO.SetActive(false);
        }

        protected void SetupArrows(CellData data)
        {
            var dataIndex = data.Index;
            var dataMaxCount = data.MaxCount;

            // Arrows by position: with MaxCount 5, index 0 shows only right, index 4 only left and
            // index 2 both; a single cell shows neither.
            if (dataMaxCount <= 1)
            {
                _arrowLeft.Toggle(false);
                _arrowRight.Toggle(false);

                return;
            }

            if (dataIndex == 0)
            {
                _arrowLeft.Toggle(false);
                _arrowRight.Toggle(true);
                
                return;
            }

            if (dataIndex == dataMaxCount - 1)
            {
                _arrowLeft.Toggle(true);
                _arrowRight.Toggle(false);

                return;
            }
            
            _arrowLeft.Toggle(true);
            _arrowRight.Toggle(true);
        }

        protected void SetupOpenButton(int levelIndex)
        {
            var lastOpenLevel = GM.LevelSettingsUpdater.CurrentSettings.GetLevelNumber(GameData.LastOpenLevel);
            // levelIndex plus one is compared: with a last open level number of 3, indices 0 to 2
            // show the button and 3 hides it.
            var showBtn = levelIndex + 1 <= lastOpenLevel;
            _openScreenBtnGO.SetActive(showBtn);
        }
        
        /// <summary>
        /// Left empty: dragging on this screen does nothing.
        /// </summary>
        public override void OnDrag(PointerEventData eventData)
        {
        }

        protected override void OnCellSelect(Data.Contracts.IUnlockable data)
        {
            // Locked or missing groups hide the name and boost plates instead of describing them.
            if (data == null || !data.IsUnlocked)
            {
                HidePlates();
                
                return;
            }

            var skinGroup = data as SkinGroup;
            OnSkinChanged(skinGroup, _skinIndex);
        }

        /// <summary>
        /// A cell with no skin group leaves _currentGroup null, and then select stays off.
        /// </summary>
        private void UpdateSelectBtnState()
        {
            // Reference comparison with the skin system's current group.
            var isSameGroup = _currentGroup == SkinSystem.CurrentSkinGroup;

            ToggleSelect(_currentGroup != null && _currentGroup.IsUnlocked);
            // Runs after ToggleSelect, so an already applied group ends up disabled with its text
            // hidden, whatever ToggleSelect set.
            ToggleAppliedState(isSameGroup);
        }

        private void ToggleSelect(bool state)
        {
            _selectBtn.interactable = state;
            _selectTextGO.SetActive(state);
            // The lock object is shown whenever the select text is hidden.
            _selectLockGO.SetActive(!state);
        }

        private void ToggleAppliedState(bool isSameGroup)
        {
            _selectApplyGO.SetActive(isSameGroup);

            if (isSameGroup)
            {
                _selectTextGO.SetActive(false);
                _selectBtn.interactable = false;
            }
        }
    }
}
