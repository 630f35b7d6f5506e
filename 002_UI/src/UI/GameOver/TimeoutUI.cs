using Data;
using UniRx;

namespace UI.GameOver
{
    /// <summary>
    /// Shown only when the round ends through a timeout.
    /// </summary>
    public class TimeoutUI : GameOverBaseUI
    {

        protected override void SubscribeToGameOverCondition()
        {
            Hub.GameOver.Subscribe(
                    x =>
                    {
                        if (x.Reason == GameOverReason.Timeout)
                            Show();
                    }
                ).AddTo(this);
        }
    }
}
