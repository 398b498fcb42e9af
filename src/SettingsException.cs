using System;

/// <summary>
/// Thrown when a settings change is refused, such as creating a list under a name already taken.
/// </summary>
internal sealed class SettingsException : Exception
{
    internal SettingsException(string message) : base(message)
    {
    }
}
