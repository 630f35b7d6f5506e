// Stand-in for UnityEngine.SystemInfo: fixed values of a neutral device.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string graphicsDeviceName => "Stand-in GPU";
    }
}
