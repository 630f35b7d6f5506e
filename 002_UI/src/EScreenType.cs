/// <summary>
/// Identifies the UIManager's screens.
/// </summary>
public enum EScreenType
{
    MainMenuScreen,
    GamePlayHUD,
    ReviveScreen,
    LoadingScreen,
    WaitingScreen
}
