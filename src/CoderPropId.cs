/// <summary>
/// The LZMA coder settings that its five property bytes carry.
/// </summary>
public enum CoderPropId
{
    DictionarySize = 0,
    PosStateBits = 1,
    LitContextBits = 2,
    LitPosBits = 3,
}
