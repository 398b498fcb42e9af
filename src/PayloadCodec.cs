using System;
using System.IO;

/// <summary>
/// Unpacks the LZMA-compressed replies of the vendor server: five bytes of coder properties, the
/// unpacked length as a little-endian long, then the packed data.
/// </summary>
internal sealed class PayloadCodec
{
    private PayloadCodec()
    {
    }

    /// <summary>
    /// The unpacked bytes of data; a damaged payload throws.
    /// </summary>
    internal static byte[] Decompress(byte[] data)
    {
        byte[] properties = new byte[5];
        Array.Copy(data, properties, 5);
        long outSize = BitConverter.ToInt64(data, 5);

        LzmaDecoder decoder = new LzmaDecoder();
        decoder.WriteBytes(properties);
        using (MemoryStream input = new MemoryStream(data, 13, data.Length - 13))
        using (MemoryStream output = new MemoryStream())
        {
            decoder.CopyStream(input, output, input.Length, outSize, null);
            return output.ToArray();
        }
    }
}
