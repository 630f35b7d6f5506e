// Stand-in for UnityEngine.Rendering.SplashScreen: the stand-in player shows no splash, so it has always finished.
namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished => true;
    }
}
