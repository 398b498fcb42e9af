/// <summary>
/// Mutable holder of three strings: code, label and note. Each is read by a parameterless method
/// and set by a one-argument overload of the same name. The parameterless constructor leaves all
/// three null.
/// </summary>
internal sealed class ConfigEntry {
    private string code;
    private string label;
    private string note;

    internal ConfigEntry() {
    }

    internal ConfigEntry(string code, string label, string note) {
        this.code = code;
        this.label = label;
        this.note = note;
    }

    // Methods

    internal string Code() {
        return this.code;
    }

    internal void Code(string value) {
        this.code = value;
    }

    internal string Label() {
        return this.label;
    }

    internal void Label(string value) {
        this.label = value;
    }

    internal string Note() {
        return this.note;
    }

    internal void Note(string value) {
        this.note = value;
    }
}
