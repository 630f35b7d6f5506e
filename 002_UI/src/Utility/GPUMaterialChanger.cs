/*
 * On GPUs whose device name starts with "Mali-4", replaces one material slot of a mesh renderer
 * with _newMat when the component wakes. On any other GPU it does nothing.
 */
using System;
using UnityEngine;

namespace Utility
{
    public class GPUMaterialChanger : MonoBehaviour
    {
        [SerializeField]
        private int                              _matIndex;
        [SerializeField]
        private Material                         _newMat;
        [SerializeField]
        [EditorExtensions.Attributes.RootOnly]
        private MeshRenderer                     _rend;

        private static bool _isMali;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CheckMali()
        {
            // This runs once before the first scene loads, so the flag is set before any Awake
            // reads it.
            _isMali = SystemInfo.graphicsDeviceName.StartsWith("Mali-4");
        }
        
        private void Awake()
        {
            CheckMaterialChange();
        }

        private void CheckMaterialChange()
        {
            if (!_isMali) { return; }
            
            // The array is edited and then assigned back, because the change only reaches the
            // renderer on assignment. This alters shared materials, not per-renderer instances.
            var materials = _rend.sharedMaterials;

            materials[_matIndex] = _newMat;

            _rend.sharedMaterials = materials;
        }
    }
}
