using System.Collections.Generic;
using System.Linq;
using Audio;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using TMPro;
using Tweening;
using UI;
using UI.GameOver;
using UI.InGame;
using UI.InGame.LevelUp;
using UI.JoystickInputs;
using UI.Leaderboard;
using UI.MainMenu;
using UI.Previews;
using UI.Previews.Skins;
using UI.Skins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host.Scene
{
    /// <summary>
    /// The UI of the scene: one Canvas (1080×1920) holding the UIManager and its screens (each WindowUI sits on its own
    /// root, which is also its rootView), the main menu with its level list, settings, skins screen and harvester, the
    /// in-round HUD, the revive screen, the game-over/timeout popups with their leaderboards, the pause and exit popups,
    /// and the UI prefabs they clone. Art is blank; objects carry the names a reader of the screen report would type.
    /// </summary>
    public partial class MainScene
    {
        public Canvas UiCanvas;
        public UIManager UiManager;
        private readonly List<GameObject> _uiPrefabs = new List<GameObject>();
        private Material _fontMaterial;

        private void BuildUi()
        {
            _fontMaterial = Mat("TMP Font Material");
            Add<EventSystem>(Obj("EventSystem"));

            var canvasGo = UiObj("Canvas");
            var canvasRt = (RectTransform)canvasGo.transform;
            canvasRt.sizeDelta = new Vector2(1080f, 1920f);
            UiCanvas = Add<Canvas>(canvasGo);
            UiCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var root = canvasGo.transform;

            // Prefabs the UI clones.
            var giftPrefab = UiPrefab("GiftBox");
            Add<GiftBox>(giftPrefab);
            var plantCollected = UiPrefab("PlantCollected");
            Add<Image>(plantCollected);
            Add<PlantCollectedItem>(plantCollected);
            var cellPrefab = UiPrefab("SkinCell");
            Add<HarvesterCellView3D>(cellPrefab, ("_modelRoot", UiObj("SkinCellModel", cellPrefab.transform).transform));
            var levelUpPrefab = UiPrefab("LevelUpItem");
            var levelUpRoot = UiObj("LevelUpRoot", levelUpPrefab.transform);
            Add<LevelUpItem>(levelUpPrefab, ("_levelText", Label("LevelUpText", levelUpRoot.transform, "Level up!")), ("_root", levelUpRoot.transform));
            var platePrefab = UiPrefab("PlayerPlate");
            var plateOsd = Osd(platePrefab, "Plate", showPercentage: false);
            var lbItemPrefab = LeaderboardItemObj("LeaderboardItem", "Leaderboard", null);

            // Screens (WindowUI on its own root = rootView); the HUD first so that it is behind the others.
            var hud = BuildHud(root, canvasRt, plateOsd, levelUpPrefab);
            var menu = BuildMainMenu(root, giftPrefab, plantCollected, cellPrefab);
            var revive = BuildRevive(root);
            var loading = Window<LoadingScreen>("LoadingScreen", root);
            Label("LoadingText", loading.transform, "Loading...");
            var waiting = Window<WaitingScreen>("WaitingScreen", root);
            Set(waiting, "columnList", Enumerable.Range(1, 3).Select(i => (RectTransform)UiObj("WaitingColumn" + i, waiting.transform).transform).ToList());

            // Popups over every screen.
            BuildGameOver<GameOverUI>(root, "GameOver", "Game over", lbItemPrefab);
            BuildGameOver<TimeoutUI>(root, "Timeout", "Time's up!", lbItemPrefab);
            var pause = UiObj("Pause", root);
            var pauseRoot = Full(UiObj("PausePopup", pause.transform));
            Label("PauseTitle", pauseRoot.transform, "Paused");
            Add<PausePopup>(pause, ("_continueBtn", UiButton("ContinueButton", pauseRoot.transform, sfx: true)), ("_root", pauseRoot));
            // The exit popup belongs to the main menu (UI.MainMenu): the back key asks for it there.
            var exit = UiObj("Exit", menu.transform);
            var exitRoot = Full(UiObj("ExitPopup", exit.transform));
            Label("ExitTitle", exitRoot.transform, "Exit the game?");
            Add<ExitPopup>(exit, ("_exitBtn", UiButton("ExitButton", exitRoot.transform, sfx: true)),
                ("_cancelBtn", UiButton("ExitCancelButton", exitRoot.transform, sfx: true)), ("_root", exitRoot));
            var splash = UiObj("SplashBlocker", root);
            Add<SplashOverlayBlocker>(splash, ("_root", Full(UiObj("SplashOverlay", splash.transform))));

            UiManager = Add<UIManager>(canvasGo,
                ("_allScreens", new List<WindowUI> { menu, hud, revive, loading, waiting }),
                ("gamePlayHUD", hud), ("loadingScreen", loading), ("waitingScreen", waiting));
        }

        private void AutoFillUi()
        {
            EditorExtensions.Attributes.AutoFill.Fill(UiCanvas.gameObject);
            foreach (var prefab in _uiPrefabs) EditorExtensions.Attributes.AutoFill.Fill(prefab);
        }

        // ----- main menu -----

        private MainMenuUI BuildMainMenu(Transform root, GameObject giftPrefab, GameObject plantCollected, GameObject cellPrefab)
        {
            var menuGo = Full(UiObj("MainMenuScreen", root));
            var m = menuGo.transform;

            // The level list: a vertical drag area scrolling a world root with one MenuLevel per level.
            var listGo = Full(UiObj("LevelList", m));
            Add<Image>(listGo);
            var drag = Add<DragEventController>(listGo);
            var world = UiObj("LevelWorld", listGo.transform);
            var levels = new List<MenuLevel>();
            for (int i = 1; i <= Levels.Levels.Count; i++)
            {
                var levelGo = UiObj("Level" + i, world.transform);
                levelGo.transform.localPosition = new Vector3(0f, (i - 1) * 1326f, 0f);
                levels.Add(Add<MenuLevel>(levelGo, ("plant", UiObj($"Level{i}Plant", levelGo.transform).transform),
                    ("barRoot", UiObj($"Level{i}BarRoot", levelGo.transform).transform)));
            }
            var menuLevels = Add<MainMenuLevels>(listGo, ("worldRoot", (RectTransform)world.transform), ("dragEventController", drag),
                ("menuLevels", levels), ("_giftPrefab", giftPrefab), ("moveSpeed", 3000f));

            // The player's harvester in its skin, parked on the selected open level.
            var harvGo = UiObj("MenuHarvester", m);
            var gift = UiObj("MenuHarvesterGift", harvGo.transform);
            MenuHarvester = Add<HarvesterUI>(harvGo, ("_giftGO", gift), ("_unpackVFX", UiObj("MenuHarvesterUnpackVFX", harvGo.transform)));

            // Best % of the selected level (moved under that level's bar root).
            var bestGo = UiObj("BestBarPanel", m);
            var bestBar = Add<BestBarUI>(bestGo, ("valueImage", Img("BestBar", bestGo.transform, 0f)),
                ("valueText", Label("BestText", bestGo.transform)), ("rectTr", (RectTransform)bestGo.transform), ("_targetGO", bestGo));

            // Everything the skins screen hides while it is open.
            var elements = Full(UiObj("MenuElements", m));
            var e = elements.transform;
            var field = Add<TMP_InputField>(UiObj("NameField", e));
            // TMP_InputField shows its text through a child text component, which it keeps in step.
            var nameText = Label("NameText", field.transform);
            field.onValueChanged.AddListener(_ => nameText.text = field.text);

            var settingsGo = UiObj("SettingsPanel", e);
            var settingsRoot = UiObj("SettingsPopup", settingsGo.transform);
            var settings = Add<SettingsPanel>(settingsGo, ("_root", settingsRoot));
            var soundBtn = UiButton("SoundButton", settingsRoot.transform);
            var soundOff = Img("SoundOffIcon", soundBtn.transform);
            Label("SoundOffLabel", soundOff.transform, "sound off");
            var vibroBtn = UiButton("VibrationButton", settingsRoot.transform);
            var vibroOff = Img("VibrationOffIcon", vibroBtn.transform);
            Label("VibrationOffLabel", vibroOff.transform, "vibration off");

            var unlockGo = UiObj("UnlockNextField", e);
            Label("UnlockNextTitle", unlockGo.transform, "Next field");
            int slots = Mathf.Max(1, Levels.Levels.Max(l => l.unlockPlants.Count));
            var plantItems = Enumerable.Range(1, slots).Select(i =>
            {
                var item = UiObj("UnlockPlant" + i, unlockGo.transform);
                return Add<PlantItemUI>(item, ("plantIcon", Img($"UnlockPlant{i}Icon", item.transform)),
                    ("curCountText", Label($"UnlockPlant{i}Count", item.transform)), ("needCountText", Label($"UnlockPlant{i}Need", item.transform)));
            }).ToList();
            var unlock = Add<UnlockNextFieldUI>(unlockGo, ("plantItems", plantItems));

            var playBtn = UiButton("PlayButton", e);
            var settingsBtn = UiButton("SettingsButton", e);
            var skinsBtn = UiButton("SkinsButton", e, sfx: true);

            // Boost plate shown when a gift is unpacked; scales in and out.
            var plateGo = UiObj("BoostPlate", m);
            var boostPlate = Add<BoostDescriptionPlate>(plateGo, ("_percentageText", Label("BoostPercentText", plateGo.transform)),
                ("_descriptionText", Label("BoostDescriptionText", plateGo.transform)));
            var plateTweener = Add<ABScaler>(plateGo);

            var plantRoot = UiObj("PlantFlyRoot", m);
            var blocker = Full(UiObj("InputBlocker", m));
            Add<Image>(blocker);

            var menu = Add<MainMenuUI>(menuGo, ("rootView", menuGo), ("mainMenuLevels", menuLevels), ("nameInputField", field),
                ("settingsPanel", settings), ("soundOffIcon", soundOff), ("vibroOffIcon", vibroOff), ("unlockNextFieldUI", unlock),
                ("_elementsColor", new Color(0.36f, 0.74f, 0.25f, 1f)), ("bestBar", bestBar), ("disableInputObj", blocker),
                ("harvester", MenuHarvester), ("_boostPlate", boostPlate), ("_boostPlateTweener", plateTweener),
                ("_plantRoot", plantRoot.transform), ("plantCollectPrefab", plantCollected));
            playBtn.onClick.AddListener(menu.OnPlayBtnClick);
            settingsBtn.onClick.AddListener(menu.OnSettingsBtnClick);
            soundBtn.onClick.AddListener(menu.OnSoundBtnClick);
            vibroBtn.onClick.AddListener(menu.OnVibroBtnClick);
            field.onValueChanged.AddListener(_ => menu.OnNameChanged());
            field.onEndEdit.AddListener(menu.OnNameEndEdit);
            Add<SkinBtnInteractability>(skinsBtn.gameObject, ("_levels", menuLevels), ("_mainMenuUI", menu), ("_btn", skinsBtn));

            BuildSkinScreen(m, elements, skinsBtn, cellPrefab);
            return menu;
        }

        private void BuildSkinScreen(Transform m, GameObject elements, Button openBtn, GameObject cellPrefab)
        {
            // The 3D carousel of skin groups.
            var previewGo = UiObj("SkinPreview", m);
            var previewRoot = UiObj("SkinPreviewRoot", previewGo.transform);
            Add<HarvesterPreview>(previewGo, ("_root", previewRoot), ("_skinsList", SkinGroups), ("_lockedMaterial", Mat("Locked")),
                ("NodePrefab", cellPrefab), ("CenterPoint", UiObj("SkinCenterPoint", previewRoot.transform).transform),
                ("NodesRoot", UiObj("SkinNodes", previewRoot.transform).transform), ("DistanceBetweenNodes", 3f));

            var screenGo = UiObj("SkinScreen", m);
            var s = Full(UiObj("SkinsPopup", screenGo.transform)).transform;
            var nameGo = UiObj("SkinName", s);
            var descGo = UiObj("SkinBoostPlate", s);
            var desc = Add<BoostDescriptionPlate>(descGo, ("_percentageText", Label("SkinBoostPercentText", descGo.transform)),
                ("_descriptionText", Label("SkinBoostDescriptionText", descGo.transform)));
            var left = UiButton("SkinLeftButton", s, sfx: true);
            var right = UiButton("SkinRightButton", s, sfx: true);
            var select = UiButton("SkinSelectButton", s, sfx: true);
            Add<SkinScreen>(screenGo, ("_root", s.gameObject), ("_mainMenuElementsRoot", elements), ("_openSkinScreenBtn", openBtn),
                ("_openScreenBtnGO", openBtn.gameObject), ("_closeSkinScreenBtn", UiButton("SkinsCloseButton", s, sfx: true)),
                ("_nameGO", nameGo), ("_nameText", Label("SkinNameText", nameGo.transform)), ("_descPlate", desc), ("_descPlateGO", descGo),
                ("_arrowLeft", Arrow(left)), ("_arrowLeftBtn", left), ("_arrowRight", Arrow(right)), ("_arrowRightBtn", right),
                ("_selectBtn", select), ("_selectTextGO", Label("SkinSelectText", select.transform, "Select").gameObject),
                ("_selectLockGO", Label("SkinLockedText", select.transform, "Locked").gameObject),
                ("_selectApplyGO", Label("SkinAppliedText", select.transform, "Selected").gameObject),
                ("_elementsColor", new Color(0.36f, 0.74f, 0.25f, 1f)));
        }

        private static PreviewArrow Arrow(Button b) => Add<PreviewArrow>(b.gameObject, ("_arrowArea", (RectTransform)b.transform));

        // ----- in-round HUD -----

        private GamePlayUI BuildHud(Transform root, RectTransform canvasRt, PlayerOSDUI platePrefab, GameObject levelUpPrefab)
        {
            var hudGo = Full(UiObj("GamePlayHUD", root));
            var h = hudGo.transform;

            // RankerManager wakes with the HUD object itself (before GamePlayUI hides it), so its plates are ready for
            // the first round's reset.
            var ranking = UiObj("Ranking", h).transform;
            for (int i = 1; i <= 1 + Levels.Levels.Max(l => l.botsCount); i++)
            {
                var bg = Img("RankPlateBackground" + i, ranking);
                var plateGo = UiObj("RankPlate" + i, ranking);
                ((RectTransform)plateGo.transform).sizeDelta = new Vector2(300f, 60f);
                var name = Label("RankName", plateGo.transform);
                var percent = Label("RankPercent", plateGo.transform);
                Add<RankPlateUI>(plateGo, ("m_Root", (RectTransform)plateGo.transform), ("_background", (RectTransform)bg.transform),
                    ("_backgroundGO", bg.gameObject), ("_percentageText", percent), ("_playerText", name),
                    ("_textsToColor", new List<TMP_Text> { name, percent }));
            }
            Add<RankerManager>(hudGo, ("m_PlateOffset", new Vector2(0f, -10f)), ("_initialOffset", new Vector2(-380f, 900f)));

            var timerGo = UiObj("Timer", h);
            var lastSeconds = Label("LastSecondsText", timerGo.transform);
            // The last-seconds alert: a pulse of the text, rebuilt and replayed at each threshold.
            var alert = Add<DOTweenAnimation>(lastSeconds.gameObject, ("target", lastSeconds.transform), ("endValueV3", Vector3.one * 1.3f),
                ("duration", 0.25f), ("loops", 2), ("loopType", LoopType.Yoyo), ("autoKill", false), ("autoPlay", false));
            var timer = Add<GameTimerUI>(timerGo, ("m_TimerFiller", Img("TimerBar", timerGo.transform)), ("m_LastSecText", lastSeconds),
                ("m_LastSeconds", new List<int> { 10, 5, 3 }), ("m_Animations", new List<DOTweenAnimation> { alert }),
                ("_minutesText", Label("TimerMinutes", timerGo.transform)), ("_secondsText", Label("TimerSeconds", timerGo.transform)));
            var mine = Osd(UiObj("MyProgress", h), "My", showPercentage: true);

            var osdGo = Full(UiObj("OSD", h));
            Add<OSDManager>(osdGo, ("m_Prefab", platePrefab), ("m_Root", (RectTransform)osdGo.transform), ("_canvas", UiCanvas),
                ("_canvasTrm", canvasRt), ("_camera", MainCamera));

            var levelUp = UiObj("LevelUp", h);
            Add<LevelUpPanel>(levelUp, ("_levelUpItem", levelUpPrefab));

            var area = Full(UiObj("JoystickArea", h));
            var stick = UiObj("Joystick", area.transform);
            var handle = UiObj("JoystickHandle", stick.transform);
            Add<JoystickUI>(area, ("_boundToRect", (RectTransform)area.transform), ("_camera", UiCamera), ("_root", (RectTransform)stick.transform),
                ("_rootGO", stick), ("_boundHandleTo", (RectTransform)stick.transform), ("_handleRoot", (RectTransform)handle.transform),
                ("_rootCanvas", UiCanvas));

            return Add<GamePlayUI>(hudGo, ("rootView", hudGo), ("timer", timer), ("m_BestScore", mine));
        }

        /// <summary>A name/progress plate: the HUD's own one ("My...") or the one over each machine ("Plate...").</summary>
        private PlayerOSDUI Osd(GameObject go, string prefix, bool showPercentage)
        {
            var t = go.transform;
            var percent = Label(prefix + "Percent", t);
            return Add<PlayerOSDUI>(go, ("m_Root", (RectTransform)t), ("m_PlayerNameText", Label(prefix + "Name", t)),
                ("m_ProgressBar", Add<Slider>(UiObj(prefix + "ProgressBar", t))), ("_showPercentage", showPercentage),
                ("m_Offset", new Vector2(0f, 80f)), ("_percentageText", percent), ("_percentageTextGO", percent.gameObject));
        }

        // ----- revive, game over -----

        private ReviveScreen BuildRevive(Transform root)
        {
            var go = Full(UiObj("ReviveScreen", root));
            var timerRoot = UiObj("ReviveTimer", go.transform);
            var noThanks = UiButton("NoThanksButton", go.transform);
            var revive = Add<ReviveScreen>(go, ("rootView", go), ("timerRoot", timerRoot), ("reviveBtn", UiButton("ReviveButton", go.transform)),
                ("noThanksBtn", noThanks), ("timerImage", Img("ReviveTimerBar", timerRoot.transform)),
                ("timerText", Label("ReviveTimerText", timerRoot.transform)), ("_elementsColor", new Color(0.36f, 0.74f, 0.25f, 1f)));
            noThanks.onClick.AddListener(revive.OnNoThanksBtnClick);
            return revive;
        }

        /// <summary>
        /// A game-over popup: the component's object stays active (its Awake hides "{name}Popup"); its LeaderboardPanel
        /// sits on the same object so that it follows the world rank from the start.
        /// </summary>
        private void BuildGameOver<T>(Transform root, string name, string title, LeaderboardItem itemPrefab) where T : GameOverBaseUI
        {
            var go = UiObj(name, root);
            var popup = Full(UiObj(name + "Popup", go.transform)).transform;
            var panel = UiObj("HarvestPanel", popup);
            var items = Plants.Select((p, i) =>
            {
                var item = UiObj("EarnedPlant" + (i + 1), panel.transform);
                return Add<GOPlantItemUI>(item, ("plantIcon", Img($"EarnedPlant{i + 1}Icon", item.transform)),
                    ("earnedCountText", Label($"EarnedPlant{i + 1}Count", item.transform)));
            }).ToList();
            var harvestPanel = Add<GOHarvestPanelUI>(panel, ("plantItems", items));

            var board = UiObj("Leaderboard", popup).transform;
            var scrollerGo = UiObj("LeaderboardScroller", board);
            ((RectTransform)scrollerGo.transform).sizeDelta = new Vector2(900f, 500f);
            var scroller = Add<EnhancedScroller>(scrollerGo);
            var start = UiObj("LeaderboardMyStart", board);
            var mine = LeaderboardItemObj("LeaderboardMine", "LeaderboardMy", board);
            var positionText = (TMP_Text)Get(mine, "_positionText");
            var lbPanel = Add<LeaderboardPanel>(go, ("_leaderboardItemPrefab", itemPrefab), ("_fakeLeaderboardItem", mine),
                ("_scroller", scroller), ("_playerNames", Names));
            var animation = Add<LeaderboardAnimation>(mine.gameObject, ("_positionText", positionText), ("_currentItem", mine),
                ("_scaleUpTweener", Add<ABScaler>(mine.gameObject, ("_scaleA", Vector3.one), ("_scaleB", Vector3.one * 1.2f))),
                ("_toEndPosTweener", Add<ABMover>(mine.gameObject, ("_pointA", start.transform))));
            Set(lbPanel, "_fakeItemAnimation", animation);

            var ui = Add<T>(go, ("_root", popup.gameObject), ("_collectBtn", UiButton("CollectButton", popup)), ("harvestPanelUI", harvestPanel),
                ("_titleText", Label(name + "Title", popup, title)), ("titleUnderlayColor", new Color(0.2f, 0.2f, 0.2f, 1f)));
            Set(lbPanel, "_gameOverUI", ui);
        }

        /// <summary>A leaderboard row: under the prefab holder when parent is null.</summary>
        private LeaderboardItem LeaderboardItemObj(string name, string prefix, Transform parent)
        {
            var go = parent == null ? UiPrefab(name) : UiObj(name, parent);
            ((RectTransform)go.transform).sizeDelta = new Vector2(900f, 100f);
            var t = go.transform;
            var score = Label(prefix + "Score", t);
            return Add<LeaderboardItem>(go, ("_rt", (RectTransform)t), ("_cg", Add<CanvasGroup>(go)), ("_positionText", Label(prefix + "Rank", t)),
                ("_playerNameText", Label(prefix + "Name", t)), ("_scoreTextGO", score.gameObject), ("_scoreText", score), ("_gameObject", go));
        }

        // ----- helpers -----

        private GameObject UiPrefab(string name)
        {
            var go = PrefabObj(name, ui: true);
            _uiPrefabs.Add(go);
            return go;
        }

        private static T Window<T>(string name, Transform parent) where T : WindowUI
        {
            var go = Full(UiObj(name, parent));
            return Add<T>(go, ("rootView", go));
        }

        /// <summary>Stretches a UI object over its parent.</summary>
        private static GameObject Full(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return go;
        }

        /// <summary>A TMP text with its font's material, as every TextMeshPro text has one.</summary>
        private TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var t = Text(name, parent, text);
            t.fontSharedMaterial = _fontMaterial;
            return t;
        }

        /// <summary>A button; sfx adds the ButtonClickSFX the buttons whose handlers play no click themselves carry.</summary>
        private static Button UiButton(string name, Transform parent, UnityAction onClick = null, bool sfx = false)
        {
            var b = Btn(name, parent, onClick);
            if (sfx) Add<ButtonClickSFX>(b.gameObject, ("_button", b));
            return b;
        }
    }
}
