/// <summary>
/// The buttons a wizard host offers a step, by the ActionCode each button sends back. Steps name
/// them in their own words.
/// </summary>
internal enum ButtonFlag
{
    Next = 0,
    Install = 0,
    Save = 0,
    SaveButton = 0,
    Back = 1,
    Previous = 1,
    UpgradeAvailable = 1,
    Manual = 1,
    BrowseButton = 1,
    Finish = 6,
    Uninstall = 6,
    ValidateButton = 6,
}
