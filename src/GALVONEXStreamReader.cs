/*
 * Frames outgoing strings and unframes incoming bytes. Each frame is a 5-byte ASCII header holding
 * a base-36 number (digits 0-9 then A-Z), followed by a payload compressed by GALVONEXZlibWrapper.
 * The header's low 22 bits give the payload length and the bits above hold the compression value,
 * which is 2 on send. Parsing reads the header, checks that the whole payload has arrived and
 * returns the decompressed string.
 */
using System;
using System.Text;
using UnityEngine;
using GALVONEX;

public class GALVONEXStreamReader
{
    public const int CONTENT_LENGTH_BYTES = 5;
    private const int LENGTH_HEADER = 5;//压缩标志 + 长度，一共5字节的消息头
    
	private const int HEADER_BASE = 36;

    private int compressionStrategy = 2;

    public GALVONEXStreamReader()
    {
    }

    public void init()
    {
    }

    #region encoding
    public byte[] makeReadableMessage(string messageString)
    {
        byte[] buffer = null;
        // The compressed bytes are written after a 5-byte gap left for the header.
        int payloadLength = Singleton<GALVONEXZlibWrapper>.GetInstance().doCompressOnBytes(messageString, ref buffer, LENGTH_HEADER);
        // 4194303 equals the 22-bit length mask used by messageParse.
        if (payloadLength >= 4194303)
        {
            Debug.LogError("Message is too big to send: " + messageString);
        }
        // Example: a 100-byte payload gives 100 | (2 << 22) = 8388708.
        int header = payloadLength | (compressionStrategy << 22);

        writeHeader(buffer, header, 0);

        //这里要据实重定义buffer大小
        BufferPool<byte>.Resize(ref buffer, LENGTH_HEADER + payloadLength);

        return buffer;
    }

    #endregion

    #region decoding


    private void writeHeader(byte[] buffer, int header, int startIdx)
    {
        int val;
        // Digits are filled from the right, least significant last: 8388708 becomes 4, Z, S, R, O,
        // i.e. "4ZSRO". Values above 36^5 - 1 leave a remainder and are logged.
        for (int i = 4; i >= 0; i--)
        {
            val = header % HEADER_BASE;
            header /= HEADER_BASE;
            byte bVal = 0;
            if (val >= 10)
            {
                bVal = (byte)('A' + (val - 10));
            }
            else
            {
                bVal = (byte)('0' + val);
            }
            buffer[startIdx + i] = bVal;
        }
        if (header > 0)
        {
            Debug.LogError("header value is too large");
        }
    }

    public string messageParse(byte[] message, int length)
    {
        int len;
        bool succ;
        // Parses from index 0 and discards the consumed length and success flag.
        return messageParse(message, 0, length, out len, out succ);
    }

    public string messageParse(byte[] message, int startIndex, int messageLength, out int totalLen, out bool readSuccess)
    {
        // On an incomplete frame, totalLen is still set once the header is read, but readSuccess
        // stays false.
        totalLen = 0;
        readSuccess = false;
        int len = messageLength - startIndex;
        if (len < CONTENT_LENGTH_BYTES)
        {
            return string.Empty;
        }

        int header = BasicFunc.stringConvertToNumber(Encoding.UTF8.GetString(message, startIndex, CONTENT_LENGTH_BYTES), HEADER_BASE);
        int msgCompressionAlgorithm = (header & 0x01C00000) >> 22;
        int msgLength = header & 0x3FFFFF;

        totalLen = msgLength + CONTENT_LENGTH_BYTES;
        if (msgLength > len - CONTENT_LENGTH_BYTES)
        {
            return string.Empty;
        }

        string ret;
        byte[] buf = BufferPool<byte>.GetBuffer(msgLength);
        Array.Copy(message, startIndex + CONTENT_LENGTH_BYTES, buf, 0, msgLength);

        ret = Singleton<GALVONEXZlibWrapper>.GetInstance().doDeCompress(buf, msgLength);
        BufferPool<byte>.Release(buf, true);

        readSuccess = true;
        return ret;
    }
    #endregion
}
