/// <summary>
/// What a GetData command asks a settings page for. SettingsForm3 sends 0 for the page's
/// unsaved-changes state.
/// </summary>
internal enum ResultKind
{
    IsDirty = 0,
}
