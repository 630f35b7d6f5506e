using Data.Contracts;

namespace UI.Previews
{
    /// <summary>
    /// One carousel cell: its index among MaxCount cells and the item it shows.
    /// </summary>
    public struct CellData
    {
        public int Index;
        public int MaxCount;
        public IUnlockable Unlockable;
    }
}
