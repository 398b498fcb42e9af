using System;
using System.Text;
using Xunit;

public class LzmaCoderTests
{
    [Fact]
    public void ServerPayloadUnpacksToItsText()
    {
        // Packed with lc = 3, lp = 0, pb = 2 and a 4 KiB dictionary; its length field is -1, so the
        // end marker stops the decoder.
        byte[] payload = Convert.FromBase64String("XQAQAAD//////////wAnEkTWcE+uqe64ZjUn/wY98F7ugh8ema8zFXlVChbQ00luISVCfEWLPuakUHLxzTZax74xXTiBhctQYsG1LV89FHrXfsRt23aLFtsc4H+iAvmQdqVWGlOvKFcUiL//54aN4A==");
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < 12; i++)
            text.AppendFormat("NIFTY,2024-03-1{0},22{1}00.5,BANKNIFTY,4{2}000.25\r\n", i % 10, i % 3, i % 4);
        byte[] expected = Encoding.ASCII.GetBytes(text.ToString());
        Assert.Equal(expected, PayloadCodec.Decompress(payload));
        // With the real length the decoder stops there, before the end marker.
        BitConverter.GetBytes((long)expected.Length).CopyTo(payload, 5);
        Assert.Equal(expected, PayloadCodec.Decompress(payload));
    }

    [Fact]
    public void DecoderRejectsCorruptInput()
    {
        // All 0xFF decodes a match bit first, before any literal.
        byte[] payload = { 0x5D, 0, 0, 0x40, 0, 10, 0, 0, 0, 0, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
        Assert.Throws<DataErrorException>(() => PayloadCodec.Decompress(payload));
        // pb = 5 (225 = (5 * 5 + 0) * 9 + 0) is above the limit of 4.
        Assert.Throws<LzmaDataException>(() => new LzmaDecoder().WriteBytes(new byte[] { 225, 0, 0, 0x40, 0 }));
        Assert.Throws<LzmaDataException>(() => new LzmaDecoder().WriteBytes(new byte[] { 0x5D }));
    }
}
