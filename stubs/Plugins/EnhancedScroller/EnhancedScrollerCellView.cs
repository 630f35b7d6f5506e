// Replacement of EnhancedScroller's EnhancedScrollerCellView: the base component of a list cell.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        /// <summary>Names the kind of cell (set on the prefab).</summary>
        public string cellIdentifier;
        /// <summary>Index of the data row this cell shows, set by the scroller when it builds the cell.</summary>
        [System.NonSerialized] public int dataIndex;
        /// <summary>Index of the cell in the list, set by the scroller when it builds the cell.</summary>
        [System.NonSerialized] public int cellIndex;
    }
}
