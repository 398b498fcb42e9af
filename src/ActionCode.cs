/// <summary>
/// The wizard protocol between SetupWizardForm and its steps.
/// </summary>
internal enum ActionCode
{
    Next = 0,
    Back = 1,
    SetSteps = 2,
    GetSteps = 3,
    GetButtons = 4,
    Show = 5,
    ShowInstallerOptions = 5,
    RefreshButtons = 5,
    couldnotfindNCDEXCodesCsv = 5,
    Finish = 6,
}
