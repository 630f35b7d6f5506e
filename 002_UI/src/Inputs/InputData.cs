using UnityEngine;

namespace Inputs
{
    /// <summary>
    /// One input update from GameInput: the normalized screen-space swipe axis and the swipe kind.
    /// </summary>
    public struct InputData
    {
        public Vector3 NormalizedAxis;
        public ESwipeType SwipeType;
    }
}
