// Stand-in for the LZMA SDK's range-decoder pieces that src/SevenZip/Compression/RangeCoder lacks
// (Decoder, BitDecoder): the LZMA range decoder. A Decoder reads the 5 start bytes (a zero, then the
// 32-bit code) and renormalises a byte at a time whenever the range falls below 2^24; a BitDecoder is
// an adaptive 11-bit probability that moves 1/32 of the way towards each decoded bit.
using System;
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
    public class Decoder
    {
        public const uint kTopValue = 1u << 24;

        public uint Range;
        public uint Code;
        public Stream Stream;

        public void Init(Stream stream)
        {
            Stream = stream;
            Code = 0;
            Range = 0xFFFFFFFF;
            for (int i = 0; i < 5; i++)
            {
                Code = (Code << 8) | ReadByte();
            }
        }

        public void ReleaseStream()
        {
            Stream = null;
        }

        public void CloseStream()
        {
            Stream.Close();
        }

        public void Normalize()
        {
            while (Range < kTopValue)
            {
                Code = (Code << 8) | ReadByte();
                Range <<= 8;
            }
        }

        /// <summary>Reads numTotalBits bits of equal probability, most significant first.</summary>
        public uint DecodeDirectBits(int numTotalBits)
        {
            uint result = 0;
            for (int i = numTotalBits; i > 0; i--)
            {
                Range >>= 1;
                uint bit = Code >= Range ? 1u : 0u;
                if (bit != 0)
                {
                    Code -= Range;
                }
                result = (result << 1) | bit;
                Normalize();
            }
            return result;
        }

        internal uint ReadByte()
        {
            int b = Stream.ReadByte();
            if (b < 0)
            {
                throw new EndOfStreamException("range decoder: input ended");
            }
            return (uint)b;
        }
    }

    public struct BitDecoder
    {
        public const int kNumBitModelTotalBits = 11;
        public const uint kBitModelTotal = 1u << kNumBitModelTotalBits;
        private const int kNumMoveBits = 5;

        private uint Prob;

        /// <summary>Starts at one half.</summary>
        public void Init()
        {
            Prob = kBitModelTotal >> 1;
        }

        public uint Decode(Decoder rangeDecoder)
        {
            uint bound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
            uint bit;
            if (rangeDecoder.Code < bound)
            {
                rangeDecoder.Range = bound;
                Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
                bit = 0;
            }
            else
            {
                rangeDecoder.Range -= bound;
                rangeDecoder.Code -= bound;
                Prob -= Prob >> kNumMoveBits;
                bit = 1;
            }
            rangeDecoder.Normalize();
            return bit;
        }
    }
}
