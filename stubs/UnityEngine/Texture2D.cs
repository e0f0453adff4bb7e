// Stand-in for the Unity engine: Texture2D. Keeps its size and the pixels set on it;
// LoadImage reads the size of a PNG or JPEG (the pixels stay blank).
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            texWidth = width;
            texHeight = height;
            format = textureFormat;
        }

        Color[] buffer
        {
            get
            {
                int n = Math.Max(0, texWidth) * Math.Max(0, texHeight);
                if (pixels == null || pixels.Length != n) pixels = new Color[n];
                return pixels;
            }
        }

        public Color[] GetPixels() { return (Color[])buffer.Clone(); }

        public void SetPixels(Color[] colors)
        {
            Color[] b = buffer;
            Array.Copy(colors, b, Math.Min(colors.Length, b.Length));
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whatever wrapMode is set, where
            // Unity clamps or repeats them by the wrap mode.
            if (texWidth <= 0 || texHeight <= 0) return Color.clear;
            x = Mathf.Clamp(x, 0, texWidth - 1);
            y = Mathf.Clamp(y, 0, texHeight - 1);
            return buffer[y * texWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= texWidth || y >= texHeight) return;
            buffer[y * texWidth + x] = color;
        }

        /// <summary>
        /// No-op in this stub, where Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            texWidth = width;
            texHeight = height;
            pixels = null;
            return true;
        }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!imageSize(data, out w, out h)) return false;
            Resize(w, h);
            return true;
        }

        /// <summary>
        /// Always an empty array here, unlike Unity, which returns the texture encoded as PNG data.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }

        // Width and height from a PNG's IHDR or a JPEG's start-of-frame.
        internal static bool imageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
}
