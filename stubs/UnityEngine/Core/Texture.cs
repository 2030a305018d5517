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
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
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
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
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
            format = textureFormat;
            Allocate(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain)
        {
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

        public bool isReadable { get { return true; } }

        public static Texture2D whiteTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                t.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray());
                return t;
            }
        }

        public static Texture2D blackTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                t.SetPixels32(Enumerable.Repeat(new Color32(0, 0, 0, 255), 16).ToArray());
                return t;
            }
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_Width - 0.5f;
            float y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x);
            int y0 = Mathf.FloorToInt(y);
            float fx = x - x0;
            float fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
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

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return result;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = colors[i];
            }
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

        public bool Resize(int w, int h)
        {
            Allocate(w, h);
            return true;
        }

        public bool Resize(int w, int h, TextureFormat f, bool hasMipMap)
        {
            format = f;
            return Resize(w, h);
        }

        /// <summary>Reads pixels from the screen; nothing is rendered here, so the area reads blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, false);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.clear);
                }
            }
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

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

        public bool LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_Pixels.Length && i * 4 + 3 < data.Length; i++)
            {
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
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

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return tex.LoadImage(data);
        }

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            return tex.LoadImage(data, markNonReadable);
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return tex.EncodeToPNG();
        }

        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            return tex.EncodeToJPG();
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            return tex.EncodeToJPG(quality);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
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

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit);
        }
    }

    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }
}
