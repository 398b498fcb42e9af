using System;

/// <summary>
/// Thrown when LZMA data does not decode: a match before the first literal, or a distance outside
/// the output or the dictionary.
/// </summary>
internal sealed class DataErrorException : Exception
{
}
