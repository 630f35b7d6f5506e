using System.Collections.Generic;
using RuntimeConsts;
using TMPro;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Texts that only differ in underlay (or outline) colour share one material instance per font
    /// material and colour, instead of each text making its own.
    /// </summary>
    public static class MaterialColorCache
    {
        private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");

        private static readonly Dictionary<(Material, Color), Material> UnderlayInstances =
            new Dictionary<(Material, Color), Material>();
        private static readonly Dictionary<(Material, Color), Material> OutlineInstances =
            new Dictionary<(Material, Color), Material>();

        /// <summary>
        /// The font material each cached instance was copied from, so recolouring a text that
        /// already wears an instance starts again from its font material.
        /// </summary>
        private static readonly Dictionary<Material, Material> SourceOf = new Dictionary<Material, Material>();

        /// <summary>
        /// The shared instance for the text's font material and this colour. The caller sets the
        /// colour on it and assigns it to the text.
        /// </summary>
        public static Material GetUnderlayOutlineInstance(Color color, TMP_Text text) =>
            GetInstance(UnderlayInstances, text, color);

        public static void SetUnderlayColor(this TMP_Text text, Color color)
        {
            var material = GetInstance(UnderlayInstances, text, color);
            material.SetColor(ShaderConst.UnderlayColor, color);
            text.fontSharedMaterial = material;
        }

        /// <summary>
        /// Sets the underlay and the outline to the colour.
        /// </summary>
        public static void SetUnderlayOutlineColor(this TMP_Text text, Color color)
        {
            var material = GetInstance(OutlineInstances, text, color);
            material.SetColor(ShaderConst.UnderlayColor, color);
            material.SetColor(OutlineColor, color);
            text.fontSharedMaterial = material;
        }

        private static Material GetInstance(Dictionary<(Material, Color), Material> cache, TMP_Text text, Color color)
        {
            var source = text.fontSharedMaterial;
            if (source != null && SourceOf.TryGetValue(source, out var original) && original != null)
            {
                source = original;
            }

            if (!cache.TryGetValue((source, color), out var instance) || instance == null)
            {
                instance = new Material(source);
                cache[(source, color)] = instance;
                SourceOf[instance] = source;
            }

            return instance;
        }
    }
}
