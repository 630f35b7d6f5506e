/*
 * Declares an empty component class; adding it to a GameObject attaches no runtime behaviour.
 */
using UnityEngine;

namespace DorbeNia.EasyMeshCombiner
{
    public class CombinedMeshesManager : MonoBehaviour
    {
    }
}
