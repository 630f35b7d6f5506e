using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Shared waits for coroutines, so yielding them allocates nothing.
    /// </summary>
    public static class Wait
    {
        public static readonly WaitForSeconds PointOneSecond = new WaitForSeconds(0.1f);
        public static readonly WaitForSeconds OneSecond = new WaitForSeconds(1f);
    }
}
