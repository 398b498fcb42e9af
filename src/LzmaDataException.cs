using System;

/// <summary>
/// Thrown when the LZMA properties hold a value out of range.
/// </summary>
internal sealed class LzmaDataException : Exception
{
}
