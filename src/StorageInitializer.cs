/*
 * Builds three folder trees under a shared base folder inside the install directory and records
 * entries for them through ConfigStore.SetEntry. Each method creates the base folder, then its own
 * second-level folder, then its leaf folders. Only after every folder exists does it write the
 * entries. The app and archive trees use the same leaf names and give each leaf the same pair of
 * looked-up strings. The log tree has one leaf, which receives the app tree's per-leaf pairs plus
 * one more. In every SetEntry call, the last argument is the same lookup that names that method's
 * second-level folder.
 */
using System.IO;

internal sealed class StorageInitializer
{
	public StorageInitializer()
	{
	}

	/// <summary>
	/// Creates the folders from the outside in, so each Path.Combine builds on a directory already
	/// made. Running it again on an existing tree creates nothing new but calls ConfigStore again.
	/// </summary>
	internal static void CreateAppFolders()
	{
		string folder = IntegrityChecker.GetInstallDirectory();
		folder = Path.Combine(folder, StringTable.LookupString(130583454));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		folder = Path.Combine(folder, StringTable.LookupString(130624841));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		// The eight leaves are siblings under the second-level folder, so the order in which they
		// are created does not matter.
		string folder2 = Path.Combine(folder, StringTable.LookupString(130553565));
		string folder3 = Path.Combine(folder, StringTable.LookupString(130620576));
		string folder4 = Path.Combine(folder, StringTable.LookupString(130621495));
		string folder5 = Path.Combine(folder, StringTable.LookupString(130645962));
		string folder6 = Path.Combine(folder, StringTable.LookupString(130583432));
		string folder7 = Path.Combine(folder, StringTable.LookupString(130646014));
		string folder8 = Path.Combine(folder, StringTable.LookupString(130626359));
		string folder9 = Path.Combine(folder, StringTable.LookupString(130621457));
		// This is the same lookup as the second-level folder name above. It is passed as the last
		// argument of every SetEntry call below.
		string inPath = StringTable.LookupString(130624841);
		if (!Directory.Exists(folder2))
		{
			Directory.CreateDirectory(folder2);
		}
		if (!Directory.Exists(folder3))
		{
			Directory.CreateDirectory(folder3);
		}
		if (!Directory.Exists(folder4))
		{
			Directory.CreateDirectory(folder4);
		}
		if (!Directory.Exists(folder5))
		{
			Directory.CreateDirectory(folder5);
		}
		if (!Directory.Exists(folder6))
		{
			Directory.CreateDirectory(folder6);
		}
		if (!Directory.Exists(folder7))
		{
			Directory.CreateDirectory(folder7);
		}
		if (!Directory.Exists(folder8))
		{
			Directory.CreateDirectory(folder8);
		}
		if (!Directory.Exists(folder9))
		{
			Directory.CreateDirectory(folder9);
		}
		// Each leaf gets one entry. Its second and third arguments match those given to the leaf
		// of the same name in CreateArchiveFolders.
		ConfigStore.SetEntry(folder6, StringTable.LookupString(130629612), StringTable.LookupString(130629295), inPath);
		ConfigStore.SetEntry(folder2, StringTable.LookupString(130629612), StringTable.LookupString(130640160), inPath);
		ConfigStore.SetEntry(folder3, StringTable.LookupString(130620576), StringTable.LookupString(130621848), inPath);
		ConfigStore.SetEntry(folder4, StringTable.LookupString(130621495), StringTable.LookupString(130621848), inPath);
		ConfigStore.SetEntry(folder5, StringTable.LookupString(130629612), StringTable.LookupString(130640589), inPath);
		ConfigStore.SetEntry(folder7, StringTable.LookupString(130629612), StringTable.LookupString(130640595), inPath);
		ConfigStore.SetEntry(folder8, StringTable.LookupString(130640623), StringTable.LookupString(130629295), inPath);
		ConfigStore.SetEntry(folder9, StringTable.LookupString(130629612), StringTable.LookupString(130621457), inPath);
	}

	/// <summary>
	/// Mirrors CreateAppFolders with a different second-level folder and last argument. The
	/// variables are numbered differently, so folder3 here is the leaf that CreateAppFolders calls
	/// folder5. When editing both methods, compare them by lookup key, not by variable name.
	/// </summary>
	internal static void CreateArchiveFolders()
	{
		string folder = IntegrityChecker.GetInstallDirectory();
		folder = Path.Combine(folder, StringTable.LookupString(130583454));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		folder = Path.Combine(folder, StringTable.LookupString(130621623));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		string folder2 = Path.Combine(folder, StringTable.LookupString(130553565));
		string folder3 = Path.Combine(folder, StringTable.LookupString(130645962));
		string folder4 = Path.Combine(folder, StringTable.LookupString(130620576));
		string folder5 = Path.Combine(folder, StringTable.LookupString(130621495));
		string folder6 = Path.Combine(folder, StringTable.LookupString(130583432));
		string folder7 = Path.Combine(folder, StringTable.LookupString(130646014));
		string folder8 = Path.Combine(folder, StringTable.LookupString(130626359));
		string folder9 = Path.Combine(folder, StringTable.LookupString(130621457));
		// This is the same lookup as the second-level folder name above. It is passed as the last
		// argument of each entry below.
		string inPath = StringTable.LookupString(130621623);
		if (!Directory.Exists(folder2))
		{
			Directory.CreateDirectory(folder2);
		}
		if (!Directory.Exists(folder4))
		{
			Directory.CreateDirectory(folder4);
		}
		if (!Directory.Exists(folder5))
		{
			Directory.CreateDirectory(folder5);
		}
		if (!Directory.Exists(folder3))
		{
			Directory.CreateDirectory(folder3);
		}
		if (!Directory.Exists(folder6))
		{
			Directory.CreateDirectory(folder6);
		}
		if (!Directory.Exists(folder7))
		{
			Directory.CreateDirectory(folder7);
		}
		if (!Directory.Exists(folder8))
		{
			Directory.CreateDirectory(folder8);
		}
		if (!Directory.Exists(folder9))
		{
			Directory.CreateDirectory(folder9);
		}
		ConfigStore.SetEntry(folder6, StringTable.LookupString(130629612), StringTable.LookupString(130629295), inPath);
		ConfigStore.SetEntry(folder2, StringTable.LookupString(130629612), StringTable.LookupString(130640160), inPath);
		ConfigStore.SetEntry(folder4, StringTable.LookupString(130620576), StringTable.LookupString(130621848), inPath);
		ConfigStore.SetEntry(folder5, StringTable.LookupString(130621495), StringTable.LookupString(130621848), inPath);
		ConfigStore.SetEntry(folder3, StringTable.LookupString(130629612), StringTable.LookupString(130640589), inPath);
		ConfigStore.SetEntry(folder7, StringTable.LookupString(130629612), StringTable.LookupString(130640595), inPath);
		ConfigStore.SetEntry(folder8, StringTable.LookupString(130640623), StringTable.LookupString(130629295), inPath);
		ConfigStore.SetEntry(folder9, StringTable.LookupString(130629612), StringTable.LookupString(130621457), inPath);
	}

	/// <summary>
	/// Builds a single leaf under its own second-level folder and writes nine entries to that one
	/// path. These are the eight pairs used per leaf in the other two methods plus one extra pair.
	/// </summary>
	internal static void CreateLogFolders()
	{
		string folder = IntegrityChecker.GetInstallDirectory();
		folder = Path.Combine(folder, StringTable.LookupString(130583454));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		folder = Path.Combine(folder, StringTable.LookupString(130621863));
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		// This is the only leaf, and every SetEntry call below targets it.
		string text = Path.Combine(folder, StringTable.LookupString(130583487));
		string inPath = StringTable.LookupString(130621863);
		if (!Directory.Exists(text))
		{
			Directory.CreateDirectory(text);
		}
		ConfigStore.SetEntry(text, StringTable.LookupString(130629612), StringTable.LookupString(130629295), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130620606), StringTable.LookupString(130629295), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130629612), StringTable.LookupString(130640160), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130620576), StringTable.LookupString(130621848), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130621495), StringTable.LookupString(130621848), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130629612), StringTable.LookupString(130640589), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130629612), StringTable.LookupString(130640595), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130629612), StringTable.LookupString(130621457), inPath);
		ConfigStore.SetEntry(text, StringTable.LookupString(130640623), StringTable.LookupString(130629295), inPath);
	}
}
