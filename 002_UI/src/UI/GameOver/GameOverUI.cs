/*
 * Opens the game-over popup only when the GameOver signal's reason is Collision; TimeoutUI covers
 * the Timeout reason.
 */
using Data;
using UniRx;

namespace UI.GameOver
{
    public class GameOverUI : GameOverBaseUI
    {
        protected override void SubscribeToGameOverCondition()
        {
            Hub.GameOver.Subscribe(
                    x =>
                    {
                        if (x.Reason == GameOverReason.Collision)
                            Show();
                    }
                ).AddTo(this);
        }
    }
}
