using UnityEngine;

namespace Utility
{
    public static class ScriptableObjectExtensions
    {
        /// <summary>
        /// Log prefix naming the asset, e.g. "[LeaderboardSettings 'lbSettings'] ".
        /// </summary>
        public static string ScriptableObjectName(this ScriptableObject asset)
        {
            if (asset == null)
            {
                return "[missing asset] ";
            }

            return "[" + asset.GetType().Name + " '" + asset.name + "'] ";
        }
    }
}
