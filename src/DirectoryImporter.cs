/*
 * Walks each subfolder of a data directory, loads the entries of every file in it through
 * EntryLoader, and sends each non-empty result to the main form as a backfill event. The directory
 * comes from an account setting. When that setting is empty or names no folder, the directory
 * comes from IntegrityChecker and is stored back. FileImportService calls ImportDirectories during
 * an auto-import, after its own folder pass, and passes itself as dad.
 */
using System.IO;
using System.Collections.Generic;

internal sealed class DirectoryImporter {
    public DirectoryImporter() { }

    /// <summary>
    /// Backfills from the files in each subfolder of the data directory
    /// </summary>
    internal static void ImportDirectories(object dad) {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130618064), new object[0]);
        
        string path = AccountProvider.GetStringG();
		// The fallback is stored even when it is also empty or missing; the check below then skips
		// the walk entirely.
		if(string.IsNullOrEmpty(path) || !Directory.Exists(path)) {
			path = IntegrityChecker.GetHKData();
			AccountProvider.SetStringG(path);
		}
		
        if(!string.IsNullOrEmpty(path) && Directory.Exists(path)) {
			// dailyPath is the grandparent of path and goes to EntryLoader with each file:
			// C:\a\b\c gives C:\a, while C:\a\b\c\ gives C:\a\b, because the trailing separator
			// counts as one level.
			string dailyPath = System.IO.Path.GetDirectoryName(path);
			dailyPath = System.IO.Path.GetDirectoryName(dailyPath);
			
			// Only direct subfolders and their direct files are read; files lying in path itself
			// are not.
			string[] processes = System.IO.Directory.GetDirectories(path);

            foreach (string proc in processes) {
                string[] files = System.IO.Directory.GetFiles(proc);

                LogLevel logLevel = LogLevel.Debug;
                string msg = StringTable.LookupString(130618059);
                object[] input = new object[1];
                input[0] = proc;
                Logger.WriteMessage(logLevel, msg, input);

                foreach (string fileInfo in files) {
                    LogLevel logLevel2 = LogLevel.Debug;
                    string msg2 = StringTable.LookupString(130618092);
                    object[] input2 = new object[1];
                    input2[0] = fileInfo;
                    Logger.WriteMessage(logLevel2, msg2, input2);

                    List<HistoryRecord> rates = EntryLoader.LoadEntriesForFile(dailyPath, fileInfo);
                    if (rates == null || rates.Count == 0) {
                        LogLevel logLevel3 = LogLevel.Debug;
                        string msg3 = StringTable.LookupString(130617984);
                        object[] input3 = new object[1];
                        input3[0] = fileInfo;
                        Logger.WriteMessage(logLevel3, msg3, input3);
                        
                        continue;
                    }

                    // The key is built from the first record only (its name twice, then its
                    // symbol), and the whole list is sent under that key.
                    ItemKey myOpt = new ItemKey(rates[0].GetName(), rates[0].GetName(), rates[0].GetSymbol());

                    object[] PreQue = new object[3];
                    PreQue[0] = myOpt;
                    PreQue[1] = 1u;
                    PreQue[2] = rates;

                    LogLevel logLevel4 = LogLevel.Debug;
                    string msg4 = StringTable.LookupString(130617943);
                    object[] input4 = new object[3];
                    input4[0] = rates[0].GetName();
                    input4[1] = rates[0].GetSymbol();
                    input4[2] = rates.Count;
                    Logger.WriteMessage(logLevel4, msg4, input4);

                    // dad is passed as the sender, and the payload has the same key, 1u, list
                    // shape that FileImportService's loaders send.
                    EventRouter.BeginCallMainForm(null, null, EventKind.Backfill_Int, 0, dad, PreQue);
                }
            }
        }
        
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617976), new object[0]);
    }
}
