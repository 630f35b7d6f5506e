/*
 * Caches shader property IDs once, so material calls avoid repeated string lookups.
 */
using UnityEngine;

namespace RuntimeConsts
{
    public static class ShaderConst
    {
        public static readonly int UnderlayColor = Shader.PropertyToID("_UnderlayColor");
        public static readonly int Color = Shader.PropertyToID("_Color");
        public static readonly int Alpha = Shader.PropertyToID("_Alpha");
    }
}
