// Stand-in for UnityEngine.Renderer and MeshRenderer: draw nothing, keep the materials and property block set on them.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        private MaterialPropertyBlock m_PropertyBlock;

        /// <summary>The first material slot; setting it fills slot 0 (creating it if the renderer has none) and keeps the others.</summary>
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>A copy of the slots: editing the returned array changes nothing until it is assigned back.</summary>
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        /// <summary>Copies the block's values onto the renderer; null clears them.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { m_PropertyBlock = null; return; }
            m_PropertyBlock ??= new MaterialPropertyBlock();
            m_PropertyBlock.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer { }
}
