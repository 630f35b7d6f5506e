using UnityEngine;

namespace Data.Contracts
{
    /// <summary>
    /// An object tracked by the VisibilitySystem's culling group as a sphere; VisibilityIndex is
    /// its slot, -1 when it got none.
    /// </summary>
    public interface IVisibilityItem
    {
        float VisibilityRadius { get; }
        Vector3 Position { get; }
        int VisibilityIndex { get; set; }
    }
}
