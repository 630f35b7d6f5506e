/*
 * Singleton that owns a screen stack. Pushing a screen hides the previous top, and GoBack pops the
 * top and shows the one beneath. Setup waits for both the skin-system-ready and settings-ready hub
 * events, in either order. It then force-hides every known screen, subscribes to game-state
 * changes and opens the main menu. A state change first closes screens for the state being left,
 * then opens the one for the new state. The HUD, waiting and loading screens are shown and hidden
 * directly, outside the stack. The static methods touch no screen while Instance is null.
 */
using System.Collections.Generic;
using GM;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField]
        [EditorExtensions.Attributes.Auto]
        private List<WindowUI> _allScreens = new List<WindowUI>();
        [SerializeField]
        private GamePlayUI     gamePlayHUD;
        [SerializeField]
        private WindowUI       waitingScreen;
        [SerializeField]
        private WindowUI       loadingScreen;
        private readonly List<WindowUI> _screenStack = new List<WindowUI>();

        public static UIManager Instance { get; private set; }

        public WindowUI TopScreen => _screenStack.Count <= 0 ? null : _screenStack[_screenStack.Count - 1];

        private bool _settingsReady;
        private bool _skinSystemReady;
        private bool _isInitialized;
        
        private void Awake()
        {
            // A second UIManager does not replace Instance, so the static methods keep acting on
            // the first.
            if (Instance == null)
            {
                Instance = this;
            }

            // Whichever ready event arrives second finds both flags set and calls Init.
            Data.Hub.SkinSystemReady.Subscribe(x =>
            {
                _skinSystemReady = true;

                if (_skinSystemReady && _settingsReady)
                {
                    Init();
                }
            }).AddTo(this);
            
            Data.Hub.SettingsReady.Subscribe(x =>
            {
                _settingsReady = true;
                
                if (_skinSystemReady && _settingsReady)
                {
                    Init();
                }
            }).AddTo(this);
        }

        private void Init()
        {
            // Guards against a repeated ready event running setup twice.
            if (_isInitialized) { return; } 
            
            // ForceHide skips OnHideBegin, so every screen starts hidden without running its hide
            // hook.
            ForceHideAll();


            GameManager.Instance.StateChanged.Subscribe(OnChangeState).AddTo(this);

            ShowScreen(EScreenType.MainMenuScreen);
            _isInitialized = true;
        }

        private void OnChangeState(GameManager.StateChange state)
        {
            // Leaving GameOver also hides the HUD; leaving MainMenu clears only the stack.
            // Example: GameOver to MainMenu hides the HUD and all stacked screens, then shows the
            // main menu.
            switch (state.lastGameState)
            {
                case GameState.MainMenu:
                    HideAllScreens();
                    break;
                case GameState.GameOver:
                    GamePlayHUDHide();
                    HideAllScreens();
                    break;
                default:
                    break;
            }
            switch (state.newGameState)
            {
                case GameState.MainMenu:
                    ShowScreen(EScreenType.MainMenuScreen);
                    break;
                case GameState.GamePrepare:
                    // GamePrepare shows only the HUD, which is not on the stack.
                    GamePlayHUDShow();
                    break;
                case GameState.Revive:
                    ShowScreen(EScreenType.ReviveScreen);
                    break;
                default:
                    break;
            }
        }

        private void ForceHideAll()
        {
            HideAllScreens();

            foreach (var windowUI in _allScreens)
            {
                windowUI.ForceHide();
            }

            GamePlayHUDHide();
            HideWaitingScreen();
            HideLoadingScreen();
        }

        public static void ShowScreen(EScreenType screenType)
        {
            if (Instance == null)
            {
                return;
            }

            // Requesting the screen already on top does nothing, so it is neither pushed twice in
            // a row nor re-shown.
            if (Instance.TopScreen != null && Instance.TopScreen.ScreenType == screenType)
            {
                return;
            }

            // Only the first registered screen of a type is used. An unregistered type leaves the
            // stack and the current top unchanged.
            var screen = Instance._allScreens.Find(x => x.ScreenType == screenType);

            if (screen != null)
            {
                if (Instance.TopScreen != null)
                {
                    Instance.TopScreen.Hide();
                }
                
                // A type can appear on the stack more than once if another screen was pushed
                // between the two requests.
                Instance._screenStack.Add(screen);
                screen.Show();
            }
        }

        public static void GoBack()
        {
            if (Instance != null && Instance._screenStack.Count > 0)
            {
                if (Instance.TopScreen != null)
                {
                    Instance.TopScreen.Hide();
                    // The popped screen is removed, and the new top, if any, is shown again;
                    // popping the last entry leaves nothing shown.
                    Instance._screenStack.RemoveAt(Instance._screenStack.Count - 1);
                }

                if (Instance.TopScreen != null)
                {
                    Instance.TopScreen.Show();
                }
            }
        }

        public static void HideScreen(EScreenType screenType)
        {
            if (Instance != null)
            {
                // Removes the first matching entry, wherever it sits in the stack. Unlike GoBack,
                // hiding the top this way does not re-show the screen beneath it.
                var screen = Instance._screenStack.Find(x => x.ScreenType == screenType);

                if (screen != null)
                {
                    screen.Hide();

                    Instance._screenStack.Remove(screen);
                }
            }
        }

        public static void HideAllScreens()
        {
            if (Instance != null && Instance._screenStack.Count > 0)
            {
                // Only the top needs hiding, because ShowScreen already hid each screen as it was
                // covered.
                if (Instance.TopScreen != null)
                {
                    Instance.TopScreen.Hide();
                }

                EmptyStack();
            }
            
            // The hub event fires even when the stack is empty or Instance is null.
            Data.Hub.HideAllScreens.Fire();
        }
            
        public static void EmptyStack()
        {
            if (Instance != null)
            {
                Instance._screenStack.Clear();
            }
        }

        public static void ShowWaitingScreen()
        {
            if (Instance != null && Instance.waitingScreen != null)
            {
                Instance.waitingScreen.Show();
            }
        }

        public static void HideWaitingScreen()
        {
            if (Instance != null && Instance.waitingScreen != null)
            {
                Instance.waitingScreen.Hide();
            }
        }
        
        public static void ShowLoadingScreen()
        {
            // Skipped when already active. Show would not rerun OnShowBegin in that case anyway.
            if (Instance != null && Instance.loadingScreen != null && !Instance.loadingScreen.IsActive)
            {
                Instance.loadingScreen.Show();
            }
        }

        public static void HideLoadingScreen()
        {
            if (Instance != null && Instance.loadingScreen != null)
            {
                Instance.loadingScreen.Hide();
            }
        }

        /// <summary>
        /// Instance methods, unlike the other show and hide helpers, so callers need a UIManager
        /// reference.
        /// </summary>
        public void GamePlayHUDShow()
        {
            if (gamePlayHUD != null)
            {
                gamePlayHUD.Show();
            }
        }
        public void GamePlayHUDHide()
        {
            if (gamePlayHUD != null)
            {
                gamePlayHUD.Hide();
            }
        }
    }
}
