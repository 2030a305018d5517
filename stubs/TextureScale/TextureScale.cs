// Stand-in for TextureScale, the classic public-domain Unity wiki script (global namespace): resizes a Texture2D in
// place, each new pixel interpolated bilinearly between the four source pixels around its position.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        int w = tex.width;
        int h = tex.height;
        Color[] src = tex.GetPixels();
        Color[] dst = new Color[newWidth * newHeight];
        // the first and last pixels of a row (column) map onto the first and last source pixels
        float ratioX = newWidth > 1 ? (w - 1) / (float)(newWidth - 1) : 0f;
        float ratioY = newHeight > 1 ? (h - 1) / (float)(newHeight - 1) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * ratioY;
            int y0 = Mathf.Min((int)fy, h - 1);
            int y1 = Mathf.Min(y0 + 1, h - 1);
            float ty = fy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * ratioX;
                int x0 = Mathf.Min((int)fx, w - 1);
                int x1 = Mathf.Min(x0 + 1, w - 1);
                float tx = fx - x0;
                Color bottom = Color.LerpUnclamped(src[y0 * w + x0], src[y0 * w + x1], tx);
                Color top = Color.LerpUnclamped(src[y1 * w + x0], src[y1 * w + x1], tx);
                dst[y * newWidth + x] = Color.LerpUnclamped(bottom, top, ty);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }
}
