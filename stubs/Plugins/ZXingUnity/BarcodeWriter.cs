// Stand-in for ZXing.Net's Unity-only BarcodeWriter: a BarcodeWriter<Color32[]> of the ZXing.Net
// package whose renderer gives the pixels as Unity wants them for Texture2D.SetPixels32 (rows from
// the bottom up, Width*Height pixels, black modules on white). Encoding is the package's own.
using UnityEngine;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }
}

namespace ZXing.Rendering
{
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32 Foreground = new Color32(0, 0, 0, 255);
        public Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(ZXing.Common.BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(ZXing.Common.BitMatrix matrix, BarcodeFormat format, string content, ZXing.Common.EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            Color32[] result = new Color32[width * height];
            int offset = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < width; x++)
                {
                    result[offset++] = matrix[x, y] ? Foreground : Background;
                }
            }
            return result;
        }
    }
}
