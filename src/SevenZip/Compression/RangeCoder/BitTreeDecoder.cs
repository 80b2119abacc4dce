/*
 * Decodes fixed-width symbols bit by bit from a range decoder, walking a binary tree of adaptive
 * bit models indexed from 1. Decode reads the most significant bit first, and both ReverseDecode
 * forms read the least significant bit first.
 */
namespace SevenZip.Compression.RangeCoder
{
	struct BitTreeDecoder
	{
		BitDecoder[] Models;
		int NumBitLevels;
		public BitTreeDecoder(int numBitLevels)
		{
			NumBitLevels = numBitLevels;
			// Allocates 2^n models; slot 0 is never used, which is why Init starts at 1.
			Models = new BitDecoder[1 << numBitLevels];
		}

		public void Init()
		{
			for(uint i=1;i< (1 << NumBitLevels) ;i++)
				Models[i].Init();
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint m = 1;
			for (int bitIndex = NumBitLevels; bitIndex > 0;bitIndex--)
				m = (m << 1) + Models[m].Decode(rangeDecoder);
			// m finishes between 2^n and 2^(n+1) - 1, so subtracting 2^n leaves the symbol; with n
			// = 3 and bits 1, 0, 1, m goes 1, 3, 6, 13, and 13 - 8 gives 5.
			return m - ((uint) 1 << NumBitLevels);
		}

		public uint ReverseDecode(Decoder rangeDecoder)
		{
			uint m = 1;
			uint symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels;bitIndex++)
			{
				uint bit = Models[m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				// Bit k of the symbol is the k-th decoded bit; for example, bits 1, 1, 0 give 3.
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}

		/// <summary>
		/// Same walk over a shared model array, with the tree rooted at startIndex + 1.
		/// </summary>
		public static uint ReverseDecode(BitDecoder[] Models, uint startIndex, 
			Decoder rangeDecoder, int NumBitLevels)
		{
			uint m = 1;
			uint symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				uint bit = Models[startIndex + m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}
	}
}
