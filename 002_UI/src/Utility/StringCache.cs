using System.Collections.Generic;
using System.Globalization;

namespace Utility
{
    /// <summary>
    /// Number texts built once and reused, so per-frame UI updates allocate no strings.
    /// PurgeCache drops them all during cleanup.
    /// </summary>
    public static class StringCache
    {
        private static readonly Dictionary<int, string> Plain = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> TwoDigits = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> Percentages = new Dictionary<int, string>();

        /// <summary>
        /// 7 gives "7".
        /// </summary>
        public static string CachedString(int value)
        {
            if (!Plain.TryGetValue(value, out var text))
            {
                text = value.ToString(CultureInfo.InvariantCulture);
                Plain.Add(value, text);
            }

            return text;
        }

        /// <summary>
        /// At least two digits, for timers: 7 gives "07", 12 gives "12".
        /// </summary>
        public static string CachedDoubleString(int value)
        {
            if (!TwoDigits.TryGetValue(value, out var text))
            {
                text = value.ToString("00", CultureInfo.InvariantCulture);
                TwoDigits.Add(value, text);
            }

            return text;
        }

        /// <summary>
        /// A 0 to 100 percentage as whole percent, rounded down so 100% shows only when reached:
        /// 45.8 gives "45%".
        /// </summary>
        public static string GetPercentageString(this double percentage)
        {
            int whole = double.IsNaN(percentage) || percentage <= 0 ? 0 : (int)System.Math.Floor(percentage);

            if (!Percentages.TryGetValue(whole, out var text))
            {
                text = whole.ToString(CultureInfo.InvariantCulture) + "%";
                Percentages.Add(whole, text);
            }

            return text;
        }

        public static void PurgeCache()
        {
            Plain.Clear();
            TwoDigits.Clear();
            Percentages.Clear();
        }
    }
}
