// Stand-in for Unity: Texture, Texture2D (pixels kept in memory, EncodeToPNG writes a real PNG) and RenderTexture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        private readonly int _width, _height;

        /// <summary>A blank 1x1 texture.</summary>
        internal Texture() : this(1, 1)
        {
        }

        internal Texture(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public virtual int width => _width;
        public virtual int height => _height;
    }

    /// <summary>A texture whose pixels the script can read and write; rows run bottom to top as in Unity.</summary>
    public class Texture2D : Texture
    {
        private byte[] _rgba;
        public TextureFormat format { get; }

        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            format = textureFormat;
        }

        /// <summary>RGBA bytes, made (all zero) on first use so a large texture costs nothing until written.</summary>
        private byte[] Rgba => _rgba ??= new byte[width * height * 4];

        public Color GetPixel(int x, int y)
        {
            // Coordinates outside the texture are always clamped to the edge here, while Unity
            // clamps or repeats them depending on the texture's wrap mode.
            int i = (Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)) * 4;
            byte[] p = Rgba;
            return new Color(p[i] / 255f, p[i + 1] / 255f, p[i + 2] / 255f, p[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            int i = (y * width + x) * 4;
            byte[] p = Rgba;
            p[i] = ToByte(color.r);
            p[i + 1] = ToByte(color.g);
            p[i + 2] = ToByte(color.b);
            p[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : ToByte(color.a);
        }

        public Color[] GetPixels()
        {
            var result = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result[y * width + x] = GetPixel(x, y);
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < colors.Length; i++)
            {
                SetPixel(i % width, i / width, colors[i]);
            }
        }

        /// <summary>Copies from RenderTexture.active (the screen if none). Nothing is ever drawn here, so a render
        /// texture reads as clear and the screen as black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Color read = RenderTexture.active != null ? new Color(0f, 0f, 0f, 0f) : Color.black;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, read);
                }
            }
        }

        /// <summary>
        /// Apply does nothing here because GetPixel reads the same bytes that SetPixel writes,
        /// while in Unity pixel changes reach the GPU copy only after Apply.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>A PNG (8-bit RGBA, unfiltered rows, zlib-compressed) of the pixels, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            byte[] p = Rgba;
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(p, y * width * 4, width * 4);
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new List<byte>();
            header.AddRange(BigEndian(width));
            header.AddRange(BigEndian(height));
            header.AddRange(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Mathf.Clamp01(v) * 255f);
        }

        private static byte[] BigEndian(int v)
        {
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                body[i] = (byte)type[i];
            }
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            s.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    /// <summary>A texture a camera renders into.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; }

        internal RenderTexture() : this(1, 1, 0)
        {
        }

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
            this.depth = depth;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            // Each call makes a new texture and ReleaseTemporary keeps nothing, while Unity hands
            // back a pooled texture of matching size and format when one has been released.
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
