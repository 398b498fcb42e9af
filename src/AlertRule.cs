/*
 * Holds one named threshold rule with a lower and an upper limit and an alert kind, and checks
 * readings against it. SetThresholds or the separate setters fill the limits before CheckValue is
 * called. CheckValue reports whether a reading crossed a limit. Only when one was crossed does it
 * beep or open a centered popup, depending on the stored alert kind.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

internal sealed class AlertRule
{
    private string LogName;
    private string LogSubject;
    private float Limit_Max;
    private float Limit_Min;
    private AlertKind Action;
    private SeverityLevel Type = SeverityLevel.ALARM;

    // --> Constructors:
    public AlertRule()
    {
    }
    public AlertRule(string n, string s)
    {
        LogName = n;
        LogSubject = s;
    }

    public void SetThresholds(float limit_min, float limit_max, AlertKind action)
    {
        Limit_Min = limit_min;
        Limit_Max = limit_max;
        Action = action;
    }

    public float GetLowerThreshold() { return Limit_Min; }
    public void SetLowerThreshold(float limit_min) { Limit_Min = limit_min; }
    public float GetUpperThreshold() { return Limit_Max; }
    public void SetUpperThreshold(float limit_max) { Limit_Max = limit_max; }
    /// <summary>
    /// A limit of zero or less switches that side off, and both comparisons are inclusive. The low
    /// side is tested first and wins, so the high test runs only when the low one did not fire.
    /// Example with min 10 and max 50: 8 and 10 fire low, 55 fires high, and 30 returns false with
    /// no sound or popup.
    /// </summary>
    public Boolean CheckValue(float value)
    {
        Boolean result = false;
        Boolean flagLow = false;
        Boolean flagHigh = false;
        if (Limit_Min > 0 && value <= Limit_Min)
        {
            result = true;
            flagLow = true;
        }
        if (!flagLow && Limit_Max > 0 && value >= Limit_Max)
        {
            result = true;
            flagHigh = true;
        }

        // Nothing was crossed, so return before the alert switch and make no sound or popup.
        if (!flagHigh && !flagLow)
        {
            if (flagHigh) return true;
            return result;
        }

        // --> Here is for beeping!
        switch (Action)
        {
            case AlertKind.BeepOnly:
                System.Media.SystemSounds.Asterisk.Play();
                break;
            case AlertKind.BeepAndMsgBox:
                // The popup is shown without blocking and receives both limits, the reading and
                // which side fired.
                AlertPopup ddmmbox = new AlertPopup(LogName, LogSubject, Limit_Max, Limit_Min, value, flagLow, flagHigh);
                Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                ddmmbox.Location = new Point((screen.Width - ddmmbox.Width) / 2, (screen.Height - ddmmbox.Height) / 2);
                ddmmbox.Show();
                // Centering is repeated after Show, using the form's width and height at that
                // point, within the primary screen's working area.
                ddmmbox.Location = new Point((screen.Width - ddmmbox.Width) / 2, (screen.Height - ddmmbox.Height) / 2);
                ddmmbox.TopLevel = true;
                ddmmbox.TopMost = true;

                break;
            case AlertKind.NoAction:
                break;
        }

        if (flagHigh) return true;
        return result;
    }

    public string GetName() { return LogName; }
    public void SetName(string n) { LogName = n; }
    public string GetMessage() { return LogSubject; }
    public void SetMessage(string s) { LogSubject = s; }
    public AlertKind GetAlertMode() { return Action; }
    public void SetAlertMode(AlertKind a) { Action = a; }
}
