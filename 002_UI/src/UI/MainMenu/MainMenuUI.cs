/*
 * Runs the main menu screen. On each show it reads saved progress from GameData and the level
 * settings delivered through Hub. It then lays out the level scroller, best-result bar, harvester
 * and next-level unlock panel, and keeps an input-blocking overlay up until that work ends. After
 * a run (non-negative EarnedScore) it adds the earned plants to saved data, tries to unlock the
 * next level, and runs a coroutine that flies pooled plant icons to the unlock panel; OnEndCollect
 * then either scrolls to the unlocked level or releases input. The scroller reports landing
 * through OnLevelSelected, which runs the one-shot _onEndGotoLevelUnlock callback that grows the
 * new level's plant. _levelsSettings must have arrived through Hub.SetupLevelSettings before
 * OnShowBegin or any button handler dereferences it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Core;
using Data;
using Data.Levels;
using DG.Tweening;
using EditorExtensions.Attributes;
using GM;
using Pooling;
using Skins;
using UI.Skins;
using UniRx;
using Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Utility;
using Random = UnityEngine.Random;
using RSGroup = SignalsFramework.NonAllocTuple<Skins.SkinGroup, Skins.SkinData>;
using System.Text.RegularExpressions;

namespace UI.MainMenu
{
    public class MainMenuUI : WindowUI
    {
        private const string REGEX_UNICODE_RANGES = @"Ѐ-Я,Ѐ-Џ,҂-҆,\0-\u007F,\u00A0-¿";
        private const string ALLOWED_CHARS = REGEX_UNICODE_RANGES + @"a-zA-Z0-9_\p{IsCyrillic}\p{P}\p{N}";
        /// <summary>
        /// Anchored with ^ and $ and using *, so it matches a whole string made only of allowed
        /// characters, and it matches the empty string too.
        /// </summary>
        private const string VALID_NAME_REGEXP = @"^[" + ALLOWED_CHARS + @"]*$";
        /// <summary>
        /// Matches one character outside the allowed set; Regex.Replace uses it to strip each such
        /// character.
        /// </summary>
        private const string REPLACE_REGEXP = @"[^" + ALLOWED_CHARS + @"]";

        /// <summary>
        /// Built once per instance and used only for the quick validity check in OnNameChanged.
        /// </summary>
        private readonly Regex _nameValidator = new Regex(VALID_NAME_REGEXP);
        
        [SerializeField] private MainMenuLevels mainMenuLevels;
        [SerializeField] private TMP_InputField nameInputField;
        [SerializeField] private SettingsPanel settingsPanel;
        [SerializeField] private Image soundOffIcon;
        [SerializeField] private Image vibroOffIcon;
        [SerializeField] private List<Image> imagesForColorize = new List<Image>();
        [SerializeField] private List<TMP_Text> labelsForColorize = new List<TMP_Text>();
        [SerializeField] private UnlockNextFieldUI unlockNextFieldUI;
        [SerializeField] private Color _elementsColor;

        [Space]

        [SerializeField] private BestBarUI bestBar;
        [SerializeField] private GameObject disableInputObj;
        [SerializeField] private HarvesterUI harvester;

        [Space]
        
        [RequireInput]
        [SerializeField]
        private BoostDescriptionPlate _boostPlate;
        
        [Auto]
        [SerializeField]
        private ABTweener _boostPlateTweener;

        [FoldOutStart("Plants", 5)]
        [RequireInput]
        [SerializeField]
        private Transform _plantRoot;
        [FoldOutEnd]
        [SerializeField]
        private GameObject plantCollectPrefab;

        /// <summary>
        /// Set by UnlockNextLevel and invoked at the end of OnLevelSelected. It is cleared in
        /// OnShowBegin and by OnEndGotoLevelUnlock itself, so a stored callback runs once, when the
        /// scroll lands.
        /// </summary>
        private Action _onEndGotoLevelUnlock;
        /// <summary>
        /// -1 means nothing recorded yet, so the first real selection is never filtered out as a
        /// repeat.
        /// </summary>
        private int _prevLevelSelected = -1;
        
        /// <summary>
        /// Result of the latest TryUnlockNextLevel; OnStart and OnEndCollect branch on it.
        /// </summary>
        private bool _levelUnlocked;
        private LevelsSettings _levelsSettings;
        /// <summary>
        /// Set when the just-unlocked level has a skin group to unlock; the next OnLevelSelected
        /// that moves the harvester passes it on once and resets it.
        /// </summary>
        private bool _playUnlockAnim;

        /// <summary> Начат сбор очков с растений </summary>
        private bool _allocatingPlants;
        /// <summary>
        /// True from the start of the plant fly coroutine until OnEndCollect.
        /// </summary>
        public bool AllocatingPlants => _allocatingPlants;

        /// <inheritdoc/>
        public override EScreenType ScreenType => EScreenType.MainMenuScreen;


        protected override void Awake()
        {
            base.Awake();
            // AddTo(this) ties each subscription's lifetime to this component.
            Hub.SetupLevelSettings.Subscribe(x => _levelsSettings = x).AddTo(this);
            _boostPlate.SetActive(false);
            Hub.GiftOpen.Subscribe(x => ShowBoostPlayAnim(x.X1, x.X2)).AddTo(this);
            // When A is reached without force, for example after DoA from HidePlateIfActive, the
            // plate is switched off. A forced arrival leaves it active, so ShowBoostPlayAnim can
            // snap to A and still show it.
            _boostPlateTweener.OnAReached.Subscribe(forced =>
            {
                if (!forced) _boostPlate.SetActive(false);
            }).AddTo(this);
            
            Hub.ScrollingToLevel.Subscribe(x => HidePlateIfActive()).AddTo(this);
            Hub.GameplayEntered.Subscribe(x => HidePlateIfActive()).AddTo(this);
            Hub.SkinScreenOpened.Subscribe(x => HidePlateIfActive()).AddTo(this);
        }
        
        protected override void OnStart()
        {
            mainMenuLevels.OnLevelSelected = OnLevelSelected;
            // Must run before the check below, because it sets _levelUnlocked and may flag the
            // unlock animation.
            TryUnlockNextLevel();

            if (_levelUnlocked)
            {
                UnlockNextLevel();
            }
        }

        #region Buttons Handling
        public void OnPlayBtnClick()
        {
            Hub.PlayBtnClick.Fire();
            
            // Input stays blocked through the 0.5 s wait before PlayGame.
            EnableInput(false);

            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);
            // A selected level beyond the last open one is not playable, so the scroller is sent
            // back with GotoLevel(lastOpenLevel - 1); otherwise the loading screen appears at
            // once.
            if (mainMenuLevels.SelectedLevel > lastOpenLevel)
            {
                mainMenuLevels.GotoLevel(lastOpenLevel - 1);
            }
            else
            {
                UIManager.ShowLoadingScreen();
            }

            // The level id is read from whatever SelectedLevel holds at this moment and handed to
            // IngameManager for the game start.
            LevelData levelData = _levelsSettings.GetLevelDataAt(mainMenuLevels.SelectedLevel);
            IngameManager.Instance.CurrentLevelId = levelData.LevelId;
            
            // Unity's Invoke calls PlayGame by name after 0.5 s; PlayGame shows the loading screen
            // again and starts the game.
            Invoke(nameof(PlayGame), 0.5f);
        }

        private void PlayGame()
        {
            UIManager.ShowLoadingScreen();
            GameManager.Instance.StartGame();
        }

        public void OnSettingsBtnClick()
        {
            Hub.PlayBtnClick.Fire();
            settingsPanel.ChangeState();
        }

        public void OnSoundBtnClick()
        {
            Hub.PlayBtnClick.Fire();
            GameData.Instance.IsSfxOn = !GameData.Instance.IsSfxOn;
            UpdateSoundButton();
        }

        public void OnVibroBtnClick()
        {
            Hub.PlayBtnClick.Fire();
            GameData.IsVibroOn = !GameData.IsVibroOn;
            UpdateVibroButton();
        }

        public void OnNameEndEdit(string str)
        {
            // A blank or whitespace-only entry is replaced by the saved name, so PlayerName never
            // becomes blank through this path.
            if (string.IsNullOrWhiteSpace(nameInputField.text))
            {
                nameInputField.text = GameData.PlayerName;
            }
            GameData.PlayerName = nameInputField.text;
        }

        public void OnNameChanged()
        {
            var checkStr = nameInputField.text;
            
            // Valid text is left untouched, so the field is only reassigned when something must be
            // removed.
            if (_nameValidator.IsMatch(checkStr))
            {
                return;
            }

            // Each disallowed character is removed and the remaining characters keep their order.
            nameInputField.text = Regex.Replace(checkStr, REPLACE_REGEXP, string.Empty);
        }
        #endregion

        /// <summary>
        /// Applies the single serialized _elementsColor to the unlock panel, best bar and every
        /// listed image and label; OnShowBegin calls it on each show.
        /// </summary>
        public void SetSkin()
        {
            unlockNextFieldUI.Colorize(_elementsColor);
            bestBar.Colorize(_elementsColor);
            foreach (var image in imagesForColorize)
            {
                image.color = _elementsColor;
            }
            foreach (var label in labelsForColorize)
            {
                label.color = _elementsColor;
            }
        }

        protected override void OnShowBegin()
        {
            Hub.MainMenuEntered.Fire();
            
            // Input is released later, either by the plant collection chain or once the splash
            // screen ends.
            EnableInput(false);
            
            // Drops any unlock callback left from an earlier show, so the first scroll of this
            // show cannot trigger a stale plant grow.
            _onEndGotoLevelUnlock = null;

            settingsPanel.ForceHide();

            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);
            // The panel shows the level after the last open one only if such a level exists; for
            // example, last open 5 of 10 shows level 6, and 10 of 10 hides the panel.
            if (lastOpenLevel < _levelsSettings.LevelsCount)
            {
                unlockNextFieldUI.gameObject.SetActive(true);
                unlockNextFieldUI.Init(lastOpenLevel + 1, _levelsSettings);
            }
            else
            {
                unlockNextFieldUI.gameObject.SetActive(false);
            }

            SetSkin();
            nameInputField.text = GameData.PlayerName;
            UpdateSoundButton();
            UpdateVibroButton();

            string currLevelId = IngameManager.Instance.CurrentLevelId;
            // Focuses the level just played; with no current id it falls back to the last open
            // level.
            if (string.IsNullOrEmpty(currLevelId))
            {
                currLevelId = GameData.LastOpenLevel;
            }
            int newLevelNum = _levelsSettings.GetLevelNumber(currLevelId);
            mainMenuLevels.Init(_levelsSettings, newLevelNum);
            int selectedLevel = mainMenuLevels.SelectedLevel;
            // Recording the selection here makes OnLevelSelected ignore a report for this same
            // level.
            _prevLevelSelected = selectedLevel;

            LevelData levelData = _levelsSettings.GetLevelDataAt(selectedLevel);
            bestBar.Init(GameData.GetBestPercentOfLevel(levelData.LevelId));
            mainMenuLevels.SetBarToLevel(selectedLevel, bestBar.RectTr);
            bestBar.Show(false);

            mainMenuLevels.SetHarvesterToLevel(selectedLevel, harvester.transform);
            harvester.Show(false, false);
            harvester.SetupReel();

            // A non-negative EarnedScore starts plant collection after 0.3 s; otherwise input is
            // released on the first frame Unity's splash screen reports finished.
            if (IngameManager.Instance.EarnedScore >= 0f)
            {
                Invoke(nameof(CollectPlants), 0.3f);
            }
            else
            {
                // Wait for the end of the splash screen
                Observable.EveryUpdate().TakeWhile(x => !SplashScreen.isFinished).DoOnCompleted(() =>
                {
                    EnableInput(true);
                }).Subscribe().AddTo(this);
            }
        }

        private void UpdateSoundButton()
        {
            soundOffIcon.gameObject.SetActive(!GameData.Instance.IsSfxOn);
        }

        private void UpdateVibroButton()
        {
            vibroOffIcon.gameObject.SetActive(!GameData.IsVibroOn);
        }

        private void EnableInput(bool enable)
        {
            // The overlay blocks input while active, so enabling input hides it.
            disableInputObj.SetActive(!enable);
        }

        private void OnLevelSelected()
        {
            // Для избежания лишнего события, когда мы после завершения свайпа еще немного перескролливаем
            if (_prevLevelSelected == mainMenuLevels.SelectedLevel)
            {
                return;
            }
            _prevLevelSelected = mainMenuLevels.SelectedLevel;
            
            // The best bar is re-initialised with the selected level's best percent and
            // re-anchored to that level.
            LevelData levelData = _levelsSettings.GetLevelDataAt(mainMenuLevels.SelectedLevel);
            bestBar.Init(GameData.GetBestPercentOfLevel(levelData.LevelId));
            bestBar.Hide();
            mainMenuLevels.SetBarToLevel(mainMenuLevels.SelectedLevel, bestBar.RectTr);
            bestBar.Show(true);

            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);
            // The harvester only moves to open levels; when a locked level is selected it stays
            // where it was.
            if (mainMenuLevels.SelectedLevel <= lastOpenLevel)
            {
                harvester.Hide();
                mainMenuLevels.SetHarvesterToLevel(mainMenuLevels.SelectedLevel, harvester.transform);
                // The first argument is true only when more than one level is open;
                // _playUnlockAnim is passed once and then cleared.
                harvester.Show(lastOpenLevel > 1, _playUnlockAnim);
                _playUnlockAnim = false;
            }
            
            // Runs last, so the bar and harvester are already placed on the new level when the
            // unlock callback grows its plant.
            _onEndGotoLevelUnlock?.Invoke();
        }

        private void CollectPlants()
        {
            var collectedPlants = IngameManager.Instance.EarnedPlants;
            LevelData levelData = _levelsSettings.GetLevelDataAt(mainMenuLevels.SelectedLevel);
            // With every level open or no plants earned, the method only refreshes the bar and
            // releases input; no unlock is attempted.
            if (_levelsSettings.GetLevelNumber(GameData.LastOpenLevel) >= _levelsSettings.LevelsCount || collectedPlants == null || collectedPlants.Count == 0)
            {
                bestBar.Init(GameData.GetBestPercentOfLevel(levelData.LevelId));
                EnableInput(true);
                return;
            }

            // Each plant type's earned count is added to saved harvest before TryUnlockNextLevel
            // runs below.
            foreach (var plant in collectedPlants)
            {
                var count = plant.Value;
                GameData.Instance.AddHarvestedPlant(plant.Key, count);
            }

            bestBar.Init(GameData.GetBestPercentOfLevel(levelData.LevelId));

            // Returns the last open level number from before the unlock; the fly coroutine targets
            // the panel for that number plus one.
            var level = TryUnlockNextLevel();
            _allocatingPlants = true;
            StartCoroutine(FlyPlantIcons(level, collectedPlants));
        }


        /// <returns>Открытый уровень</returns>
        private int TryUnlockNextLevel()
        {
            // unlock next level and play animation to new level
            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);
            // Stores whether GameData advanced the last open level.
            _levelUnlocked = GameData.Instance.UnlockNextLevel(_levelsSettings);
            
            // Level lastOpenLevel + 1 is the one just unlocked. When it carries a skin group, its
            // gift is hidden and the harvester's unlock animation is flagged.
            if (_levelUnlocked && _levelsSettings.GetLevelDataAt(lastOpenLevel + 1).HasSkinGroupToUnlock)
            {
                _playUnlockAnim = true;
                mainMenuLevels.HideGiftAt(lastOpenLevel + 1);
            }

            // Returns the pre-unlock number; for example, if LastOpenLevel moves from 4 to 5, 4 is
            // returned.
            return lastOpenLevel;
        }

        private IEnumerator FlyPlantIcons(int level, Dictionary<PlantData, int> plantsDict)
        {
            var lastOpenLevel = level;

            float moveTime = 0.4f;
            float periodTime = 0.05f;
            foreach (var plantInfo in plantsDict)
            {
                var flyCount = plantInfo.Value;
                // At most 20 icons fly per plant type. The counter still receives the full amount;
                // for example, 35 plants fly 20 icons but add 35.
                flyCount = Mathf.Clamp(flyCount, 0, 20);

                var toTransform = unlockNextFieldUI.GetPlantPanelTransform(plantInfo.Key);

                // A plant type with no slot on the unlock panel is skipped entirely: no icons and
                // no counter update.
                if (toTransform == null)
                {
                    continue;
                }

                // Time between the first and last launch; for example, 20 icons give 19 × 0.05 =
                // 0.95 s. It is passed with moveTime, so the panel counter can run alongside the
                // icons.
                float allFlyTime = (flyCount - 1) * periodTime;
                unlockNextFieldUI.SetupPlantCount(lastOpenLevel + 1, plantInfo.Key, plantInfo.Value, allFlyTime, moveTime);

                var spawnPos = harvester.transform.position;
                for (var i = 0; i < flyCount; i++)
                {
                    // Each pooled icon returns itself to the pool when its flight completes.
                    var t = PoolingExt.Pool<PlantCollectedItem>(plantCollectPrefab);
                    t.AttachTo(_plantRoot);
                    t.RandomizePosAt(spawnPos);

                    t.SetIcon(plantInfo.Key.UIIcon);
                    t.FlyTowards(toTransform.position, moveTime);

                    // Waits one launch period by summing frame deltas, yielding once per frame.
                    float timer = periodTime;
                    while (timer > 0)
                    {
                        timer -= Time.deltaTime;
                        yield return null;
                    }
                }

                // Short pause between plant types.
                yield return Wait.PointOneSecond;
            }

            yield return Wait.OneSecond;
            // After the last icons land, the panel is rebuilt for the next level with the updated
            // totals.
            unlockNextFieldUI.Init(lastOpenLevel + 1, _levelsSettings);

            OnEndCollect();
        }

        /// <summary>
        /// Вызывается по завершению подсчета очков
        /// </summary>
        private void OnEndCollect()
        {
            // After an unlock, input is released only at the end of the scroll-and-grow chain;
            // otherwise it is released now.
            if (_levelUnlocked)
            {
                UnlockNextLevel();
            }
            else
            {
                EnableInput(true);
            }
            
            _allocatingPlants = false;
        }

        private void UnlockNextLevel()
        {
            // Stored before GotoLevel, so the selection report that ends the scroll runs the grow
            // step.
            _onEndGotoLevelUnlock = OnEndGotoLevelUnlock;

            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);
            int cntLevels = _levelsSettings.LevelsCount;

            mainMenuLevels.GotoLevel(lastOpenLevel - 1);

            // Final level just opened: no next panel and input is released right away.
            if (lastOpenLevel == cntLevels)
            {
                unlockNextFieldUI.gameObject.SetActive(false);
                // Levels is indexed with the level number minus one.
                Hub.LevelUnlocked.Fire(_levelsSettings.Levels[lastOpenLevel - 1]);
                OnEndUnlockNextLevel();
                return;
            }
            else if (lastOpenLevel < cntLevels)
            {
                unlockNextFieldUI.gameObject.SetActive(true);
                unlockNextFieldUI.Init(lastOpenLevel + 1, _levelsSettings);
            }
            else
            {
                unlockNextFieldUI.gameObject.SetActive(false);
            }
            
            Hub.LevelUnlocked.Fire(_levelsSettings.Levels[lastOpenLevel - 1]);
        }
        
        /// <summary>
        /// Вызывается по окончанию плавного перескролливания на следующий уровень для его разблокировки
        /// </summary>
        private void OnEndGotoLevelUnlock()
        {
            // Clears itself first, so later selections do not grow the plant again.
            _onEndGotoLevelUnlock = null;
            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);

            mainMenuLevels.GrowPlant(lastOpenLevel);
            // Input comes back 0.3 s after the grow starts.
            Invoke(nameof(OnEndUnlockNextLevel), 0.3f);
        }

        private void OnEndUnlockNextLevel()
        {
            EnableInput(true);
        }

        #region BoostPlplate

        private void ShowBoostPlayAnim(SkinGroup skinGroup, SkinData skinData)
        {
            if(skinGroup.HasBoost)
            {
                // Snapping to A first makes every show start its tween from the same state.
                _boostPlateTweener.ForceA();
                _boostPlate.SetActive(true);
                _boostPlate.SetToBoostData(skinGroup.Boost, skinData.Color);
                _boostPlateTweener.DoB();
            }
            else
            {
                _boostPlate.SetActive(false);
            }
        }

        private void HidePlateIfActive()
        {
            if(!_boostPlate.IsActive) return;

            // Starts hiding only when the tweener is idle or heading to B; if it is already
            // heading to A, nothing is restarted.
            if(!_boostPlateTweener.IsRunning || _boostPlateTweener.NextState == ABState.B)
                _boostPlateTweener.DoA();
        }
        
        #endregion

        #region Debug

        public void DebugUnlockNextLevel()
        {
            int lastOpenLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);

            // Bounds are checked before reading the next level's data.
            if (lastOpenLevel < _levelsSettings.LevelsCount && _levelsSettings.GetLevelDataAt(lastOpenLevel + 1).HasSkinGroupToUnlock)
            {
                _playUnlockAnim = true;
            }
            GameData.Instance.DebugUnlockNextLevel(_levelsSettings);
            // Hides the gift at the new last open level number after the debug unlock.
            mainMenuLevels.HideGiftAt(_levelsSettings.GetLevelNumber(GameData.LastOpenLevel));

            UnlockNextLevel();
        }

        public void TestUnlockNextLevel()
        {
            // Earned plants exactly match the next level's unlock requirement, with score 0, so
            // CollectPlants takes the full collect path.
            Dictionary<PlantData, int> dict = _levelsSettings
                .GetLevelUnlockPlants(_levelsSettings.GetLevelNumber(GameData.LastOpenLevel) + 1)
                .ToDictionary(obj => obj.PlantData, obj => obj.count);
            IngameManager.Instance.SetLevelResult(0f, dict);
            CollectPlants();
        }
        
        public void TestUnlockNextLevelWithRandom()
        {
            // The integer Random.Range excludes its upper bound, so each plant gets between 1 and
            // its required count.
            Dictionary<PlantData, int> dict = _levelsSettings.GetLevelUnlockPlants(_levelsSettings.GetLevelNumber(GameData.LastOpenLevel) + 1)
                .ToDictionary(obj => obj.PlantData, obj => Random.Range(1, obj.count + 1));
            IngameManager.Instance.SetLevelResult(0f, dict);
            CollectPlants();
        }

        #endregion
    }
}
