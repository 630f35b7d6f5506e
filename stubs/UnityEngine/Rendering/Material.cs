// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: no drawing, only the named values set on them are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> s_GlobalFloats = new Dictionary<int, float>();

        private Shader() { }

        /// <summary>The same id for the same name for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            name ??= "";
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        /// <summary>Any name finds a shader here (one per name), as every shader is "included" in the stand-in.</summary>
        public static Shader Find(string name)
        {
            name ??= "";
            if (!s_Shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value) => s_GlobalFloats[PropertyToID(name)] = value;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A new material with the source's name, shader and values.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var pair in source.m_Colors) m_Colors[pair.Key] = pair.Value;
            foreach (var pair in source.m_Floats) m_Floats[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
    }

    /// <summary>Per-renderer values laid over the materials; the renderer copies them when the block is set.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;

        public void Clear()
        {
            m_Colors.Clear();
            m_Floats.Clear();
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            if (ReferenceEquals(other, this)) return;
            Clear();
            foreach (var pair in other.m_Colors) m_Colors[pair.Key] = pair.Value;
            foreach (var pair in other.m_Floats) m_Floats[pair.Key] = pair.Value;
        }
    }
}
