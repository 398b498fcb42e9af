/// <summary>
/// Plain pair of a segment, starting as InstrumentType.INVALID, and a display name.
/// </summary>
internal sealed class SymbolInfo {
    internal InstrumentType Segment = InstrumentType.INVALID;
    internal string DisplayName;
}
