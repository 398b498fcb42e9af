/// <summary>
/// Reads and writes one saved string through ConfigStore2's attribute storage, using a fixed pair
/// of looked-up keys and a single attribute name. ReadSavedValue returns the first value read, or
/// null when the read yields null or an empty array. WriteSavedValue stores the given value under
/// that same attribute.
/// </summary>
internal sealed class AppSettings : ConfigStore2 {

    // Methods
    internal static string ReadSavedValue() {
        string value = null;
        string str = StringTable.LookupString(130615498);
        string str2 = StringTable.LookupString(130626900);
        string[] strArray = ConfigStore2.ReadAttributes(str, str2, new string[] { StringTable.LookupString(130629184) });
        if ((strArray != null) && (strArray.Length != 0)) {
            value = strArray[0];
        }
        return value;
    }

    internal static void WriteSavedValue(string value) {
        string str = value;
        string str2 = StringTable.LookupString(130615498);
        string str3 = StringTable.LookupString(130626900);
        string[] strArray = new string[] { StringTable.LookupString(130629184) };
        string[] strArray2 = new string[] { str };
        ConfigStore2.WriteAttributes(str2, str3, strArray, strArray2);
    }
}
