/*
 * Defines an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Tags
{
    public class IgnoreRenderer : MonoBehaviour
    {
        
    }
}
