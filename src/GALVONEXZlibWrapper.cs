/*
 * Wraps a native compression library through P/Invoke as a singleton whose constructor initializes
 * the native side. Compress calls receive a native result address and size and copy that many
 * bytes into managed arrays. Decompress calls pass bytes in and read the native result as a
 * null-terminated ANSI string. One lock serializes each native call. A separate helper extracts
 * zip archives with System.IO.Compression.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class GALVONEXZlibWrapper : Singleton<GALVONEXZlibWrapper>
{
    [DllImport("GALVONEXZlibForUnity")]
    private static extern void GALVONEXZlibInitialize();

    [DllImport("GALVONEXZlibForUnity")]
    private static extern bool GALVONEXZlibCompress(string source, ref long resultAddress, ref long resultSize);

    [DllImport("GALVONEXZlibForUnity")]
    private static extern IntPtr GALVONEXZlibDeCompress([MarshalAs(UnmanagedType.LPArray)]byte[] source, int length);

    private object _lock = new object();

    private GALVONEXZlibWrapper()
    {
        GALVONEXZlibInitialize();
    }

    /// <summary>
    /// 压缩一个string,结果输出到buffer
    /// </summary>
    /// <param name="source"></param>
    /// <returns>压缩后写入缓冲区的字节数</returns>
    public int doCompressOnBytes(string source, ref byte[] buffer, int bufferIdx = 0)
    {
        // The first bufferIdx bytes are left for the caller's header. A null buffer is taken from
        // the pool, then made to hold bufferIdx plus the compressed size before the copy. Returns
        // the compressed byte count, or 0 when the native call fails.
        lock (_lock)
        {
            if (buffer == null)
            {
                buffer = GALVONEX.BufferPool<byte>.GetBuffer(source.Length);
            }

            long _resultAddress = 0;
            long _resultSize = 0;
            bool _status = GALVONEXZlibCompress(source, ref _resultAddress, ref _resultSize);
            if (_status)
            {
                int newSize = bufferIdx + (int)_resultSize;
                GALVONEX.BufferPool<byte>.EnsureNewSize(ref buffer, newSize, bufferIdx);
                IntPtr ret = new IntPtr(_resultAddress);
                Marshal.Copy(ret, buffer, bufferIdx, (int)_resultSize);
                return (int)_resultSize;
            }
            return 0;
        }
    }

    public byte[] doCompress(string source)
    {
        // Returns an array of exactly the compressed size, or null when the native call fails.
        lock (_lock)
        {
            long _resultAddress = 0;
            long _resultSize = 0;
            bool _status = GALVONEXZlibCompress(source, ref _resultAddress, ref _resultSize);
            if (_status)
            {
                IntPtr retAddress = new IntPtr(_resultAddress);
                byte[] result = new byte[_resultSize];
                Marshal.Copy(retAddress, result, 0, (int)_resultSize);

                return result;
            }
            return null;
        }
    }

    public string doDeCompress(byte[] source)
    {
        lock (_lock)
        {
            IntPtr retAddress = GALVONEXZlibDeCompress(source, source.Length);
            // Reads until the first zero byte; a null pointer yields null.
            string retString = Marshal.PtrToStringAnsi(retAddress);
            return retString;
        }
    }

    /// <summary>
    /// Only the first length bytes are passed, as messageParse does with its pooled buffer and the
    /// payload length.
    /// </summary>
    public string doDeCompress(byte[] source, int length)
    {
        lock (_lock)
        {
            IntPtr retAddress = GALVONEXZlibDeCompress(source, length);
            string retString = Marshal.PtrToStringAnsi(retAddress);
            return retString;
        }
    }

    public string UnzipFile(string zipFilePath, string targetFolder)
    {
        // Unpacks the zip into targetFolder; returns the error message, or empty on success.
        try
        {
            // The overwrite argument replaces files that already exist in targetFolder.
            System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, targetFolder, true);
            return string.Empty;
        }
        catch (System.Exception e)
        {
            return e.Message;
        }
    }
}
