/*
 * In-game HUD window. Between the hub's gameplay-entered and gameplay-exited events, it pushes the
 * game manager's round time to a timer widget and the player's harvested amount to a progress
 * display every frame. Each time the window starts showing, the timer is reset to the configured
 * round time.
 */
using GM;
using UniRx;

namespace UI
{
    public class GamePlayUI : WindowUI
    {
        [UnityEngine.SerializeField]
        private UI.InGame.GameTimerUI timer;
        [UnityEngine.SerializeField]
        private UI.InGame.PlayerOSDUI    m_BestScore;
        
        private GameManager _gameManager;

        private bool _matchRunning;

        public override EScreenType ScreenType => EScreenType.GamePlayHUD;

        protected override void Awake()
        {
            base.Awake();
            _gameManager = GameManager.Instance;

            // Colour and the 0–100 limits are reapplied on every gameplay entry, so the progress
            // display follows the current skin colour. AddTo ties both subscriptions to this
            // component's lifetime.
            Data.Hub.GameplayEntered.Subscribe(_ =>
            {
                m_BestScore.SetColor(global::Skins.SkinSystem.PlayerColor);
                m_BestScore.SetLimits(0, 100);
                
                _matchRunning = true;
            }).AddTo(this);
            
            Data.Hub.GameplayExited.Subscribe(_ =>
            {
                _matchRunning = false;
            }).AddTo(this);
        }

        protected override void OnShowBegin()
        {
            base.OnShowBegin();
            timer.SetTimer(GameConfig.Instance.RoundTime);
        }

        
        private void Update()
        {
            // This is Unity's own Update, not an UpdateSystem callback, and the match flag alone
            // gates it. A hidden HUD still updates its widgets while a match runs.
            if (!_matchRunning)
            {
                return;
            }
            
            timer.UpdateTime(_gameManager.RoundTime);
            
            m_BestScore.SetProgress((float)_gameManager.Player.HarvestedAmount);
        }
    }
}
