using System;

/// <summary>
/// The cipher of StringTable's hidden-string resource. That cipher and its resource are not part of
/// this project, so Apply throws.
/// </summary>
internal static class XorStreamCipher
{
    internal static byte[] Apply(byte[] key, byte[] data)
    {
        throw new NotSupportedException();
    }
}
