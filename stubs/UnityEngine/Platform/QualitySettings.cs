// Stand-in for UnityEngine.QualitySettings: the values set are kept; nothing is rendered differently.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => s_Level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index >= 0) s_Level = index;
        }
    }
}
