// The game's framing, as GALVONEXStreamReader reads and writes it: a 5-character header, the number
// (flag << 22) | payloadLength in base 36 (0-9A-Z, most significant first), then the payload, the
// JSON text compressed with zlib. The client sends flag 2; the stand-in does the same.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameServer
{
    public static class Framing
    {
        public const int HeaderLength = 5;
        private const int Flag = 2;
        private const int LengthMask = 0x3FFFFF;

        public static byte[] Encode(string json)
        {
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Fastest, true))
            {
                byte[] text = Encoding.UTF8.GetBytes(json);
                z.Write(text, 0, text.Length);
            }
            int length = (int)packed.Length;
            byte[] frame = new byte[HeaderLength + length];
            int header = (Flag << 22) | length;
            for (int i = HeaderLength - 1; i >= 0; i--)
            {
                int digit = header % 36;
                header /= 36;
                frame[i] = (byte)(digit < 10 ? '0' + digit : 'A' + digit - 10);
            }
            Array.Copy(packed.GetBuffer(), 0, frame, HeaderLength, length);
            return frame;
        }

        /// <summary>Reads one frame from buffer[offset..offset+count): its JSON text and the bytes it
        /// took, or null (used 0) when the frame is not complete yet.</summary>
        public static string Decode(byte[] buffer, int offset, int count, out int used)
        {
            used = 0;
            if (count < HeaderLength)
            {
                return null;
            }
            int header = 0;
            for (int i = 0; i < HeaderLength; i++)
            {
                char c = char.ToUpperInvariant((char)buffer[offset + i]);
                int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : -1;
                if (digit < 0)
                {
                    throw new InvalidDataException("bad frame header");
                }
                header = header * 36 + digit;
            }
            int length = header & LengthMask;
            if (count < HeaderLength + length)
            {
                return null;
            }
            used = HeaderLength + length;
            using (ZLibStream z = new ZLibStream(new MemoryStream(buffer, offset + HeaderLength, length), CompressionMode.Decompress))
            using (StreamReader r = new StreamReader(z, Encoding.UTF8))
            {
                return r.ReadToEnd();
            }
        }
    }
}
