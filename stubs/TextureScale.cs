// Stand-in for the community TextureScale script (not its code): resizes a texture in place,
// bilinear.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
    {
        var pixels = new Color[newWidth * newHeight];
        for (var y = 0; y < newHeight; y++)
        {
            var v = newHeight > 1 ? (float)y * (texture.height - 1) / (newHeight - 1) : 0;
            for (var x = 0; x < newWidth; x++)
            {
                var u = newWidth > 1 ? (float)x * (texture.width - 1) / (newWidth - 1) : 0;
                pixels[y * newWidth + x] = Sample(texture, u, v);
            }
        }
        texture.pixels = pixels;
        texture.width = newWidth;
        texture.height = newHeight;
    }

    static Color Sample(Texture2D texture, float u, float v)
    {
        int x0 = (int)u, y0 = (int)v;
        int x1 = System.Math.Min(x0 + 1, texture.width - 1), y1 = System.Math.Min(y0 + 1, texture.height - 1);
        Color bottom = Lerp(Pixel(texture, x0, y0), Pixel(texture, x1, y0), u - x0);
        Color top = Lerp(Pixel(texture, x0, y1), Pixel(texture, x1, y1), u - x0);
        return Lerp(bottom, top, v - y0);
    }

    static Color Pixel(Texture2D texture, int x, int y) => texture.pixels[y * texture.width + x];

    static Color Lerp(Color a, Color b, float t) =>
        new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
}
