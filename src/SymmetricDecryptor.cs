using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// A password-based Rijndael (AES) cipher in CBC mode. The key is derived from the pass phrase and
/// salt with the named hash and iteration count, keySize bits long; the IV is the ASCII bytes of
/// initVector, so it must be 16 characters. The same six settings decrypt what they encrypted.
/// </summary>
internal static class SymmetricDecryptor
{
    internal static byte[] EncryptToBytes(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int iterations, string initVector, int keySize)
    {
        using (ICryptoTransform encryptor = CreateCipher(passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize).CreateEncryptor())
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            return encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }
    }

    /// <summary>
    /// Throws CryptographicException when the data was not encrypted with the same settings.
    /// </summary>
    internal static string DecryptToString(byte[] cipherBytes, string passPhrase, string saltValue, string hashAlgorithm, int iterations, string initVector, int keySize)
    {
        using (ICryptoTransform decryptor = CreateCipher(passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize).CreateDecryptor())
        {
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
        }
    }

    internal static string DecryptFromBase64(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int iterations, string initVector, int keySize)
    {
        return DecryptToString(Convert.FromBase64String(cipherText), passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize);
    }

    private static RijndaelManaged CreateCipher(string passPhrase, string saltValue, string hashAlgorithm, int iterations, string initVector, int keySize)
    {
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, Encoding.ASCII.GetBytes(saltValue), hashAlgorithm, iterations);
        RijndaelManaged cipher = new RijndaelManaged();
        cipher.Mode = CipherMode.CBC;
        cipher.Key = password.GetBytes(keySize / 8);
        cipher.IV = Encoding.ASCII.GetBytes(initVector);
        return cipher;
    }
}
