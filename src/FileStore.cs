/*
 * Builds a data file path inside a subfolder of the install directory, creating that subfolder
 * when it is absent. It can also replace a local file with a downloaded copy, keeping a backup
 * that is put back if the download reports failure.
 */
using System.IO;

internal sealed class FileStore
{
	public FileStore()
	{
	}

	internal static string GetDataFilePath()
	{
		string text = StringTable.LookupString(130583517);
		string text2 = IntegrityChecker.GetInstallDirectory();
		text2 = Path.Combine(text2, StringTable.LookupString(130617322));
		if (!Directory.Exists(text2))
		{
			Directory.CreateDirectory(text2);
		}
		return Path.Combine(text2, text);
	}

	internal static void RestoreFromBackup(string FirstFilePath, string SecondFilePath)
	{
		// The backup path is the target path plus a looked-up suffix. The backup is made only when
		// a target file already exists.
		string text = SecondFilePath + StringTable.LookupString(130595373);
		if (File.Exists(SecondFilePath))
		{
			File.Copy(SecondFilePath, text, overwrite: true);
		}
		// When the download reports false, the backup is copied back over the target. If there was
		// no earlier file, that copy throws and the exception is ignored.
		if (!WebDownloader.DownloadFile(FirstFilePath, SecondFilePath, 3))
		{
			try
			{
				File.Copy(text, SecondFilePath, overwrite: true);
			}
			catch
			{
			}
		}
	}
}
