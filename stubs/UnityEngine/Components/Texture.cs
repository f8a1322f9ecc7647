// Stand-in for the Unity engine: textures and sprites, pixels kept in memory (nothing is drawn).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        private int m_Width;
        private int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;

        // A blank texture, as a placeholder for missing art.
        internal Texture2D() : this(8, 8)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Allocate(width, height);
        }

        private void Allocate(int w, int h)
        {
            base.width = Math.Max(0, w);
            base.height = Math.Max(0, h);
            m_Pixels = new Color[base.width * base.height];
        }

        public TextureFormat format { get; private set; }

        public override int width { get { return base.width; } set { throw new UnityException("Texture2D.width is read-only"); } }
        public override int height { get { return base.height; } set { throw new UnityException("Texture2D.height is read-only"); } }

        public static Texture2D whiteTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                for (int i = 0; i < t.m_Pixels.Length; i++)
                {
                    t.m_Pixels[i] = Color.white;
                }
                return t;
            }
        }

        public static Texture2D blackTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                for (int i = 0; i < t.m_Pixels.Length; i++)
                {
                    t.m_Pixels[i] = Color.black;
                }
                return t;
            }
        }

        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        // Out-of-range coordinates are clamped, as a texture in Clamp mode does.
        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            m_Pixels[y * width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            float fx = u * width - 0.5f;
            float fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(bottom, top, ty);
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                result[i] = m_Pixels[i];
            }
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        // Takes the size from a PNG's header; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                Allocate(8, 8);
                return false;
            }
            Allocate(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
            return true;
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        // A real RGBA PNG of the kept pixels.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            stream.Write(head, 0, 8);
            stream.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            stream.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1u) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() : this(256, 256, 24)
        {
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool IsCreated() { return true; }
        public bool Create() { return true; }
        public void Release() { }
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        // A blank sprite, as a placeholder for missing art.
        internal Sprite()
        {
            pixelsPerUnit = 100f;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        // pivot is given relative to the rect (0..1), kept in pixels as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit;
            sprite.name = texture != null ? texture.name : string.Empty;
            return sprite;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            Sprite sprite = Create(texture, rect, pivot, pixelsPerUnit);
            sprite.border = border;
            return sprite;
        }
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }
}
