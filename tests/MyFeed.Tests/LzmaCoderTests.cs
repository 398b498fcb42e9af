using System;
using System.IO;
using System.Text;
using Xunit;

public class LzmaCoderTests
{
    private static byte[] Decode(byte[] packed, long outSize)
    {
        MemoryStream input = new MemoryStream(packed);
        byte[] properties = new byte[5];
        input.Read(properties, 0, 5);
        LzmaDecoder decoder = new LzmaDecoder();
        decoder.WriteBytes(properties);
        MemoryStream output = new MemoryStream();
        decoder.CopyStream(input, output, packed.Length - 5, outSize, null);
        return output.ToArray();
    }

    [Fact]
    public void DecoderRestoresWhatTheEncoderCompressed()
    {
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < 3000; i++)
            text.Append("NIFTY,").Append(i % 7).Append(",1").Append(i * i % 11).Append(".25,").Append(i % 13).Append("00\r\n");
        text.Append('0', 5000);
        byte[] random = new byte[65536];
        new Random(7).NextBytes(random);
        byte[][] inputs = { new byte[0], Encoding.ASCII.GetBytes("quote quote"), Encoding.ASCII.GetBytes(text.ToString()), random };
        foreach (byte[] data in inputs)
        {
            MemoryStream packed = new MemoryStream();
            LzmaEncoder encoder = new LzmaEncoder();
            encoder.SaveToStream(packed);
            encoder.CopyStream(new MemoryStream(data), packed, -1, -1, null);
            Assert.Equal(data, Decode(packed.ToArray(), data.Length));
            if (data.Length > 0)
                Assert.Equal(data, Decode(packed.ToArray(), -1)); // stops at the end marker
            if (data == inputs[2])
                Assert.True(packed.Length < data.Length / 20);
        }
    }

    [Fact]
    public void DecoderRejectsCorruptInput()
    {
        // All 0xFF decodes a match bit first, before any literal.
        byte[] packed = { 0x5D, 0, 0, 0x40, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        Assert.Throws<DataErrorException>(() => Decode(packed, 10));
        // pb = 5 (225 = (5 * 5 + 0) * 9 + 0) is above the limit of 4.
        Assert.Throws<LzmaDataException>(() => new LzmaDecoder().WriteBytes(new byte[] { 225, 0, 0, 0x40, 0 }));
        Assert.Throws<LzmaDataException>(() => new LzmaDecoder().WriteBytes(new byte[] { 0x5D }));
    }
}
