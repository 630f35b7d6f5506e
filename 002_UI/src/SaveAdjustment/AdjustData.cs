using System;

namespace SaveAdjustment
{
    /// <summary>
    /// Maps an old save's level number to the id of that level.
    /// </summary>
    [Serializable]
    public class AdjustData
    {
        public int From;
        public string To;
    }
}
