// Stand-in for ZXing.Net's Unity-only Color32LuminanceSource: turns Unity pixels (rows from the
// bottom up, as GetPixels32 gives them) into the top-down grey image that the ZXing.Net package's
// binarizers and readers work on, with the package's own channel weights.
using UnityEngine;

namespace ZXing
{
    public class Color32LuminanceSource : BaseLuminanceSource
    {
        public Color32LuminanceSource(Color32[] color32s, int width, int height)
            : base(width, height)
        {
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width;
                int dst = y * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = color32s[src + x];
                    luminances[dst + x] = (byte)((RChannelWeight * c.r + GChannelWeight * c.g + BChannelWeight * c.b) >> ChannelWeight);
                }
            }
        }

        protected Color32LuminanceSource(byte[] luminanceArray, int width, int height)
            : base(luminanceArray, width, height)
        {
        }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
        {
            return new Color32LuminanceSource(newLuminances, width, height);
        }
    }
}
