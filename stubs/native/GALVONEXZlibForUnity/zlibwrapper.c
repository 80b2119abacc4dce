/* Stand-in for the native GALVONEXZlibForUnity library that GALVONEXZlibWrapper.cs loads: zlib
 * compression of the message text through the system zlib (compress2/inflate, zlib format).
 * The buffers handed back belong to the library and stay valid until the next call of the same
 * function; the C# side copies them at once and never frees them (its calls are serialized by
 * one lock). The decompressed text is NUL-terminated, as Marshal.PtrToStringAnsi reads it. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <zlib.h>

static unsigned char *packed = NULL;
static size_t packedCap = 0;
static char *unpacked = NULL;
static size_t unpackedCap = 0;

static int grow(void **buf, size_t *cap, size_t need)
{
    if (*cap >= need) return 1;
    size_t n = *cap ? *cap : 1024;
    while (n < need) n *= 2;
    void *p = realloc(*buf, n);
    if (!p) return 0;
    *buf = p;
    *cap = n;
    return 1;
}

void GALVONEXZlibInitialize(void)
{
}

/* Returns a C# bool (4-byte BOOL): nonzero on success, with the address and size of the result. */
int GALVONEXZlibCompress(const char *source, int64_t *resultAddress, int64_t *resultSize)
{
    uLong len = source ? (uLong)strlen(source) : 0;
    uLongf out = compressBound(len);
    if (!grow((void **)&packed, &packedCap, out)) return 0;
    if (compress2(packed, &out, (const Bytef *)(source ? source : ""), len, Z_BEST_SPEED) != Z_OK) return 0;
    *resultAddress = (int64_t)(intptr_t)packed;
    *resultSize = (int64_t)out;
    return 1;
}

/* Returns the inflated text, NUL-terminated; an empty string when the data is not valid zlib. */
char *GALVONEXZlibDeCompress(const unsigned char *source, int length)
{
    z_stream z;
    memset(&z, 0, sizeof z);
    if (!grow((void **)&unpacked, &unpackedCap, (size_t)length * 4 + 64)) return "";
    if (inflateInit(&z) != Z_OK) return "";
    z.next_in = (Bytef *)source;
    z.avail_in = (uInt)length;
    int rc;
    do
    {
        if (z.total_out + 1 >= unpackedCap && !grow((void **)&unpacked, &unpackedCap, unpackedCap * 2))
        {
            rc = Z_MEM_ERROR;
            break;
        }
        z.next_out = (Bytef *)unpacked + z.total_out;
        z.avail_out = (uInt)(unpackedCap - z.total_out - 1);
        rc = inflate(&z, Z_NO_FLUSH);
    } while (rc == Z_OK);
    size_t n = z.total_out;
    inflateEnd(&z);
    if (rc != Z_STREAM_END) return "";
    unpacked[n] = '\0';
    return unpacked;
}
