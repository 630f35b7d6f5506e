/*
 * Window with no behaviour of its own beyond WindowUI, tagged as the loading screen type.
 */
namespace UI
{
    public class LoadingScreen : WindowUI
    {
        public override EScreenType ScreenType => EScreenType.LoadingScreen;
    }
}
