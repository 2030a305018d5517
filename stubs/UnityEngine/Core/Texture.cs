// Stand-in for Unity's Texture, Texture2D and Sprite: pixels kept in memory; PNG/JPG decode and encode handed to
// StbImageSharp / StbImageWriteSharp. Nothing is drawn.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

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
        BGRA32 = 14,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        int m_Width;
        int m_Height;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // The format is only recorded: pixels are always held as Color32, while Unity stores
            // them in that format.
            format = textureFormat;
            Allocate(width, height);
        }

        void Allocate(int w, int h)
        {
            m_Width = Math.Max(1, w);
            m_Height = Math.Max(1, h);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public TextureFormat format { get; private set; }

        public override int width
        {
            get { return m_Width; }
            set { }
        }

        public override int height
        {
            get { return m_Height; }
            set { }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                return;
            }
            m_Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels()
        {
            Color[] result = new Color[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = m_Pixels[i];
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            // Copies only as many colours as both arrays hold; Unity rejects an array smaller than
            // the texture.
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        /// <summary>
        /// Does nothing here; Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public bool Resize(int w, int h)
        {
            Allocate(w, h);
            return true;
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        /// <summary>
        /// markNonReadable is ignored; in Unity true frees the CPU copy, so reading pixels
        /// afterwards fails.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                // Unity shows an 8x8 question-mark texture for data it cannot decode
                Allocate(8, 8);
                return false;
            }
            Allocate(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
            {
                int srcRow = (img.Height - 1 - y) * img.Width * 4;
                for (int x = 0; x < img.Width; x++)
                {
                    int s = srcRow + x * 4;
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            }
            return true;
        }

        byte[] TopDownRgba()
        {
            byte[] data = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
            {
                int dstRow = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int d = dstRow + x * 4;
                    data[d] = c.r;
                    data[d + 1] = c.g;
                    data[d + 2] = c.b;
                    data[d + 3] = c.a;
                }
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(75);
        }

        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }
}
