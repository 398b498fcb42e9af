/*
 * Stores licence and key strings encrypted in the current user's registry, and checks a
 * machine-wide key for an installation. Each stored value is passed through
 * SecretProtector.ProtectString, then through SymmetricDecryptor. Every call uses the same pass
 * phrase, salt, hash name, init vector, two iterations and a 256-bit key size, and the result is
 * written as a byte array; reading reverses both steps. A licence is saved with an expiry two days
 * ahead appended, and loading returns null once that date has passed. GetOrCreateKey loads the
 * cached key, or generates and caches a new one.
 */
using System;

internal sealed class RegistryLicense
{
	public RegistryLicense() : base()
	{
	}
	/// <summary>
	/// True only when the key exists, its version value parses to at least 1, and the file under
	/// its path value exists. A missing or non-numeric version throws, and the catch logs it and
	/// returns false.
	/// </summary>
	internal static bool IsInstalled()
	{
		bool installed = false;
		Microsoft.Win32.RegistryKey appKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130593339));
		try
		{
			if (appKey == null)
			{
				return false;
			}
			int version = Int32.Parse(appKey.GetValue(StringTable.LookupString(130593777)).ToString());
			String appPath = appKey.GetValue(StringTable.LookupString(130593784)) as String;
			if (appPath == null || appPath.Length == 0)
			{
				return installed;
			}
			appPath = System.IO.Path.Combine(appPath, StringTable.LookupString(130593770));
			if (version >= 1 && System.IO.File.Exists(appPath))
			{
				installed = true;
			}
		}
		catch (System.Exception ex)
		{
			Logger.LogExceptionWithMessage(StringTable.LookupString(130592459), ex);
			installed = false;
		}
		return installed;
	}
	/// <summary>
	/// Any failure is logged and swallowed, so the caller cannot tell whether the value was
	/// written.
	/// </summary>
	internal static void SaveLicense(String license)
	{
		try
		{
			// The expiry is the local date plus two days, formatted by a lookup string. The
			// loaders parse it back as year/month/day, so that format and the parse must agree.
			DateTime expiry = DateTime.Now.AddDays(2);
			String expiryText = String.Format(StringTable.LookupString(130593688), expiry.Year, expiry.Month, expiry.Day);
			license += StringTable.LookupString(130640069) + expiryText;
			String protectedText = SecretProtector.ProtectString(license);
			String passPhrase = StringTable.LookupString(130593725);
			String saltValue = StringTable.LookupString(130654622);
			String hashAlgorithm = StringTable.LookupString(130619195);
			int iterations = 2;
			String initVector = StringTable.LookupString(130619180);
			int keySize = 256;
			byte[] data = SymmetricDecryptor.EncryptToBytes(protectedText, passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize);
			// Opened for writing and created if absent; if both give null, the error is logged and
			// nothing is written.
			Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.LookupString(130593621), true);
			if (softwareKey == null)
			{
				softwareKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StringTable.LookupString(130593621));
			}
			if (softwareKey == null)
			{
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130593603), new Object[]{ });
				return;
			}
			// The value name ends with the product id, so each product keeps its own licence under
			// the same key.
			softwareKey.SetValue(StringTable.LookupString(130593559) + ClientTag.ProductId.ToString(), data);
		}
		catch (System.Exception ex)
		{
			Logger.LogExceptionWithMessage(StringTable.LookupString(130593562), ex);
		}
	}
	/// <summary>
	/// Returns null for a missing key, a missing or non-byte value, a bad date format or a past
	/// expiry. Exceptions such as a failed decryption are logged and also give null.
	/// </summary>
	internal static String LoadLicense(out String prefix)
	{
		prefix = null;
		try
		{
			Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.LookupString(130593621));
			if (softwareKey == null)
			{
				return null;
			}
			object value = softwareKey.GetValue(StringTable.LookupString(130593559) + ClientTag.ProductId.ToString());
			if (value == null)
			{
				return null;
			}
			byte[] data = value as byte[];
			if (data == null)
			{
				return null;
			}
			String text = null;
			String passPhrase = StringTable.LookupString(130593725);
			String saltValue = StringTable.LookupString(130654622);
			String hashAlgorithm = StringTable.LookupString(130619195);
			int iterations = 2;
			String initVector = StringTable.LookupString(130619180);
			int keySize = 256;
			text = SymmetricDecryptor.DecryptToString(data, passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize);
			// If unprotecting fails or gives an empty string, the decrypted text is used as it is.
			try
			{
				String plain = SecretProtector.UnprotectString(text);
				if (String.IsNullOrEmpty(plain) == false)
				{
					text = plain;
				}
			}
			catch
			{
			}
			// prefix is the text before the first ';', and the licence is the text before the last
			// one. Example: "p;abc;2026/3/28" gives prefix "p", licence "p;abc" and date text
			// "2026/3/28".
			int separator = text.IndexOf(';');
			if (separator >= 0)
			{
				prefix = text.Substring(0, separator);
			}
			separator = text.LastIndexOf(';');
			// A ';' at index 0, or none at all, gives null because no licence text would come
			// before the date.
			if (separator <= 0)
			{
				return null;
			}
			String license = text.Substring(0, separator);
			String dateText = text.Substring(separator + 1);
			String[] dateParts = dateText.Split('/');
			if (dateParts.Length != 3)
			{
				return null;
			}
			int year = 0;
			int month = 0;
			int day = 0;
			if (Int32.TryParse(dateParts[0], out year) == false)
			{
				return null;
			}
			if (Int32.TryParse(dateParts[1], out month) == false)
			{
				return null;
			}
			if (Int32.TryParse(dateParts[2], out day) == false)
			{
				return null;
			}
			// The licence stays valid until 12:01:01 local time on the stored day.
			DateTime expiry = new DateTime(year, month, day, 12, 1, 1);
			if (expiry < DateTime.Now)
			{
				return null;
			}
			return license;
		}
		catch (System.Exception ex)
		{
			Logger.LogExceptionWithMessage(StringTable.LookupString(130593562), ex);
		}
		return null;
	}
	/// <summary>
	/// Uses the same decoding and expiry rules as LoadLicense but reads another subkey, with a
	/// value name that has no product id appended.
	/// </summary>
	internal static String LoadBackupLicense(out String prefix)
	{
		prefix = null;
		try
		{
			Microsoft.Win32.RegistryKey backupKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.LookupString(130593568));
			if (backupKey == null)
			{
				return null;
			}
			object value = backupKey.GetValue(StringTable.LookupString(130594008));
			if (value == null)
			{
				return null;
			}
			byte[] data = value as byte[];
			if (data == null)
			{
				return null;
			}
			String text = null;
			String passPhrase = StringTable.LookupString(130593725);
			String saltValue = StringTable.LookupString(130654622);
			String hashAlgorithm = StringTable.LookupString(130619195);
			int iterations = 2;
			String initVector = StringTable.LookupString(130619180);
			int keySize = 256;
			text = SymmetricDecryptor.DecryptToString(data, passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize);
			try
			{
				String plain = SecretProtector.UnprotectString(text);
				if (String.IsNullOrEmpty(plain) == false)
				{
					text = plain;
				}
			}
			catch
			{
			}
			int separator = text.IndexOf(';');
			if (separator >= 0)
			{
				prefix = text.Substring(0, separator);
			}
			separator = text.LastIndexOf(';');
			if (separator <= 0)
			{
				return null;
			}
			String license = text.Substring(0, separator);
			String dateText = text.Substring(separator + 1);
			String[] dateParts = dateText.Split('/');
			if (dateParts.Length != 3)
			{
				return null;
			}
			int year = 0;
			int month = 0;
			int day = 0;
			if (Int32.TryParse(dateParts[0], out year) == false)
			{
				return null;
			}
			if (Int32.TryParse(dateParts[1], out month) == false)
			{
				return null;
			}
			if (Int32.TryParse(dateParts[2], out day) == false)
			{
				return null;
			}
			DateTime expiry = new DateTime(year, month, day, 12, 1, 1);
			if (expiry < DateTime.Now)
			{
				return null;
			}
			return license;
		}
		catch (System.Exception ex)
		{
			Logger.LogExceptionWithMessage(StringTable.LookupString(130593562), ex);
		}
		return null;
	}
	/// <summary>
	/// Appends a fixed lookup string to the key before protecting and encrypting it. The value is
	/// stored under the licence's key, named with the backup value name plus the product id.
	/// </summary>
	internal static void SaveCachedKey(String key)
	{
		try
		{
			String text = key + StringTable.LookupString(130593998);
			String protectedText = SecretProtector.ProtectString(text);
			String passPhrase = StringTable.LookupString(130593725);
			String saltValue = StringTable.LookupString(130654622);
			String hashAlgorithm = StringTable.LookupString(130619195);
			int iterations = 2;
			String initVector = StringTable.LookupString(130619180);
			int keySize = 256;
			byte[] data = SymmetricDecryptor.EncryptToBytes(protectedText, passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize);
			Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.LookupString(130593621), true);
			if (softwareKey == null)
			{
				softwareKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StringTable.LookupString(130593621));
			}
			if (softwareKey == null)
			{
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130593603), new Object[]{ });
				return;
			}
			softwareKey.SetValue(StringTable.LookupString(130594008) + ClientTag.ProductId.ToString(), data);
		}
		catch (System.Exception ex)
		{
			Logger.LogExceptionWithMessage(StringTable.LookupString(130594035), ex);
		}
	}
	/// <summary>
	/// Unlike the licence loaders, a failure in UnprotectString here is caught by the outer handler
	/// and gives null. Decoded text that is null or empty is returned as it is. Otherwise the key
	/// is the text before the first ';' and suffix the part after it. Text with no ';' gives a null
	/// key and an empty suffix.
	/// </summary>
	internal static String LoadCachedKey(out String suffix)
	{
		String key = null;
		suffix = string.Empty;
		try
		{
			Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.LookupString(130593621));
			if (softwareKey == null)
			{
				return null;
			}
			Object value = softwareKey.GetValue(StringTable.LookupString(130594008) + ClientTag.ProductId.ToString());
			if (value == null)
			{
				return null;
			}
			byte[] data = value as byte[];
			if (data == null)
			{
				return null;
			}
			String text = null;
			String passPhrase = StringTable.LookupString(130593725);
			String saltValue = StringTable.LookupString(130654622);
			String hashAlgorithm = StringTable.LookupString(130619195);
			int iterations = 2;
			String initVector = StringTable.LookupString(130619180);
			int keySize = 256;
			text = SymmetricDecryptor.DecryptToString(data, passPhrase, saltValue, hashAlgorithm, iterations, initVector, keySize);
			text = SecretProtector.UnprotectString(text);
			if (String.IsNullOrEmpty(text))
			{
				return text;
			}
			String[] parts = text.Split(';');
			if (parts != null && parts.Length > 1)
			{
				key = parts[0];
				suffix = parts[1];
			}
		}
		catch (System.Exception ex)
		{
			Logger.LogExceptionWithMessage(StringTable.LookupString(130593562), ex);
		}
		return key;
	}
	/// <summary>
	/// suffix is filled only from a stored key, so a newly generated key comes back with the empty
	/// suffix LoadCachedKey set. If SaveCachedKey fails, it logs the error and the new key is still
	/// returned.
	/// </summary>
	internal static String GetOrCreateKey(out String suffix)
	{
		suffix = string.Empty;
		String key = LoadCachedKey(out suffix);
		if (String.IsNullOrEmpty(key))
		{
			if (String.IsNullOrEmpty(key))
			{
				key = SessionIdGenerator.GenerateSessionId();
			}
			SaveCachedKey(key);
		}
		return key;
	}
	/// <summary>
	/// Creates the key if it is absent only in order to delete from it. DeleteValue with false does
	/// not throw when the value is missing. There is no catch here, so a registry error reaches the
	/// caller.
	/// </summary>
	internal static void ClearCachedKey()
	{
		Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.LookupString(130593621), true);
		if (softwareKey == null)
		{
			softwareKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StringTable.LookupString(130593621));
		}
		if (softwareKey == null)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130593603), new Object[]{ });
			return;
		}
		softwareKey.DeleteValue(StringTable.LookupString(130594008) + ClientTag.ProductId.ToString(), false);
	}
}
