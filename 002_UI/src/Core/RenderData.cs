using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// A renderer with the material it had when recorded, and whether it takes the colour block.
    /// </summary>
    [Serializable]
    public class RenderData
    {
        public Renderer Renderer;
        public bool HasColor;
        public Material Material;
    }
}
