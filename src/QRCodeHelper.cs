/*
 * Builds and reads QR codes with ZXing. Encode renders the string at 256x256, keeps the central
 * 188x188 square, and scales every pixel up three times into a 564x564 Texture2D. Decode runs a
 * QRCodeReader over a Color32 buffer of the given width and height.
 */
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public static class QRCodeHelper
{
    public static Texture2D Encode(string str)
    {
        //The original size of QR code texture(px)
        int origin_size = 188;
        //The target size
        int target_size = 256;

        // Keeps the cropped square no larger than the rendered image.
        if (origin_size > target_size) {
            origin_size = target_size;
        }

        BarcodeWriter barcodeWriter = new BarcodeWriter{
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = target_size,
                Width = target_size,
            }
        };


        var color32 = barcodeWriter.Write(str);
		// (256 - 188) / 2 = 34, so rows and columns 34 to 221 of the render are kept.
		int offset_px = (target_size - origin_size) / 2;
        Color32[] textureData = new Color32[origin_size * origin_size];

		for(int i = offset_px; i < offset_px + origin_size; i++)
        {
            for (int j = offset_px; j < offset_px + origin_size; j++)
            {
				// For example, i = 34 and j = 34 map render index 34 * 256 + 34 = 8738 to crop
				// index 0.
				int tex_index = (i - offset_px) * origin_size + (j - offset_px);
				int color32_index = i * target_size + j;
                textureData[tex_index] = color32[color32_index];
            }
        }

        // The original texture may have large gaps between two black dot
        // we are going to triple the texture width/height
        color32 = null;
        int mul = 3;
        int new_texture_width = origin_size * mul;
        Color32[] newTextureData = new Color32[new_texture_width * new_texture_width];
        int newTexIdx = 0;
        // Each source pixel fills 3 columns in 3 consecutive rows. newTexIdx advances by 3 per
        // pixel, and at each new source row it jumps past the two rows already filled; after row 0
        // it moves from 564 to 1692, which is 3 * 564.
        for(int i = 0; i < textureData.Length; i++)
        {
            if ((i > 0) && (i % origin_size == 0))
                newTexIdx += new_texture_width * (mul - 1);
            for (var j = 0; j < mul; j++)
            {
                newTextureData[newTexIdx + new_texture_width] = textureData[i];
                newTextureData[newTexIdx + new_texture_width * 2] = textureData[i];
                newTextureData[newTexIdx++] = textureData[i];
            }
        }

        // Free memory
        textureData = null;

        Texture2D encoded = new Texture2D(new_texture_width, new_texture_width);
        encoded.SetPixels32(newTextureData);
        encoded.Apply();

        return encoded;
    }
	public static Result Decode(Color32[] color, int w, int h)
    {
        QRCodeReader reader = new QRCodeReader();
        Color32LuminanceSource luminanceSource = new Color32LuminanceSource(color, w, h);
        var binarizer = new HybridBinarizer(luminanceSource);
        var binBitmap = new BinaryBitmap(binarizer);
		return reader.decode(binBitmap);
    }
 
}
