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

        /// <summary>
        /// mipmap is ignored here, so no mip chain exists, and format is only recorded: pixels are
        /// always held as Color values whatever format is asked for, unlike Unity, which stores
        /// data in that format.
        /// </summary>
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

        // Out-of-range coordinates are clamped, as a texture in Clamp mode does.
        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            // Unity clamps or repeats out-of-range coordinates by the texture's wrapMode, whose
            // default is Repeat, so reads past the edge can differ from Unity there, in GetPixel
            // and GetPixelBilinear alike.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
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

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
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
        /// <summary>
        /// active is a plain static field here; in Unity setting it changes the current render
        /// target that later rendering and ReadPixels use.
        /// </summary>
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
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }
}
