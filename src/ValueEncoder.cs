using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hash texts that the program puts into request addresses.
/// </summary>
internal static class ValueEncoder
{
    /// <summary>
    /// The MD5 of the UTF-8 bytes of value, as 32 lower-case hex digits.
    /// </summary>
    internal static string ComputeMd5Hex(string value)
    {
        StringBuilder hex = new StringBuilder();
        using (MD5 md5 = MD5.Create())
        {
            foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(value)))
            {
                hex.Append(b.ToString("x2"));
            }
        }
        return hex.ToString();
    }
}
