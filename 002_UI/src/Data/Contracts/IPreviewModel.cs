using UnityEngine;

namespace Data.Contracts
{
    /// <summary>
    /// A model shown inside a preview cell; the cell attaches it and returns it when released.
    /// </summary>
    public interface IPreviewModel
    {
        void AttachTo(Transform parent);
        void Decommission();
    }
}
