/*
 * Classifies a gesture reported by GameInput as a long hold, a short flick, or ended.
 */
using UnityEngine;

namespace Inputs
{
    public enum ESwipeType
    {
        Long,
        Short,
        Unknown
    }
}
