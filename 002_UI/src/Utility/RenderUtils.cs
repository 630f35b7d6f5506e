using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
    public static class RenderUtils
    {
        public static class MaterialBlockLookup
        {
            /// <summary>
            /// Gives every renderer in the list the values of the block.
            /// </summary>
            public static void SetMatPropBlock(List<Renderer> renderers, MaterialPropertyBlock block)
            {
                for (int i = 0; i < renderers.Count; i++)
                {
                    renderers[i].SetPropertyBlock(block);
                }
            }
        }
    }
}
