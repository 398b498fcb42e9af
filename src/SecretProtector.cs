using System.Security.Cryptography;
using System.Text;
using System;

    sealed class SecretProtector
    {
        internal static string ProtectString(string plainString)
        {
            byte[] salt = System.Text.Encoding.UTF8.GetBytes("UNIQUE_SALT_MUST_REPLACE");
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainString);

            // DPAPI Protect()
            byte[] encryptBytes = ProtectedData.Protect(plainBytes,
                                                        salt,
                                                        DataProtectionScope.CurrentUser);

            string encryptString = Convert.ToBase64String(encryptBytes);
            return encryptString;
        }

        internal static string UnprotectString(string encryptString)
        {
            byte[] salt = Encoding.UTF8.GetBytes("UNIQUE_SALT_MUST_REPLACE");

            byte[] encryptBytes = Convert.FromBase64String(encryptString);
            byte[] plainBytes = ProtectedData.Unprotect(encryptBytes,
                                                        salt,
                                                        DataProtectionScope.CurrentUser);
            string plainString = Encoding.UTF8.GetString(plainBytes);
            return plainString;
        }
    }
