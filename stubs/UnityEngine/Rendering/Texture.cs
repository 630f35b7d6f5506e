// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and Sprite: no pixels are read from a screen; PNGs come out empty.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
        }

        /// <summary>There is no screen to copy from: the texture stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>No pixels to encode: an empty array.</summary>
        public byte[] EncodeToPNG() => Array.Empty<byte>();
    }

    public sealed class Sprite : Object { }
}
