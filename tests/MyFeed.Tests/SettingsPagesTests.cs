using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The dialogs' constructors read hidden strings, which throw here, so each host is made without
/// its constructor and given only the fields the rule under test uses.
/// </summary>
[Collection("EventRouter")]
public class SettingsPagesTests
{
    internal sealed class Page : FormBase
    {
        internal List<int> Codes = new List<int>();
        internal bool Valid = true;

        public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
        {
            this.Codes.Add(code);
            return code == (int)ActionKind.Validate ? (object)this.Valid : null;
        }
    }

    private static T Bare<T>()
    {
        T form = (T)FormatterServices.GetUninitializedObject(typeof(T));
        GC.SuppressFinalize(form);
        return form;
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    private static List<ButtonFlag> Buttons(SetupWizardForm wizard)
    {
        return (List<ButtonFlag>)wizard.HandleFeedCommand(EventKind.UIInternal, (int)ActionCode.GetButtons, null, null);
    }

    [Fact]
    public void WizardMovesThroughTheStepsWithTheButtonsItOffers()
    {
        SetupWizardForm wizard = Bare<SetupWizardForm>();
        Panel panel = new Panel();
        Set(wizard, "stepPanel", panel);
        Set(wizard, "currentStep", 1);
        List<FormBase> steps = new List<FormBase> { new Page(), new Page() };
        wizard.HandleFeedCommand(EventKind.UIInternal, (int)ActionCode.SetSteps, null, steps);
        Assert.Equal(new List<ButtonFlag> { ButtonFlag.Next }, Buttons(wizard));

        wizard.HandleFeedCommand(EventKind.UIInternal, (int)ActionCode.Next, steps[0], null);
        wizard.HandleFeedCommand(EventKind.UIInternal, (int)ActionCode.Next, steps[1], null);
        Assert.Same(steps[1], Assert.Single(panel.Controls));
        Assert.Equal(new[] { (int)ActionCode.Show }, ((Page)steps[1]).Codes);
        Assert.Equal(new List<ButtonFlag> { ButtonFlag.Back, ButtonFlag.Finish }, Buttons(wizard));

        wizard.HandleFeedCommand(EventKind.UIInternal, (int)ActionCode.Back, steps[1], null);
        Assert.Same(steps[0], Assert.Single(panel.Controls));
    }

    private sealed class MainFormHost : DataProviderBase
    {
        internal List<EventKind> Kinds = new List<EventKind>();

        public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
        {
            this.Kinds.Add(kind);
            return null;
        }
    }

    [Fact]
    public void SettingsDialogSavesAChangedPageOnlyOnceItValidatesAndThenTellsTheMainForm()
    {
        SettingsForm3 dialog = Bare<SettingsForm3>();
        Page page = new Page { Valid = false };
        Set(dialog, "currentSetting", page);
        Set(dialog, "buttonOk", new Button());
        Set(dialog, "buttonApply", new Button());
        MainFormHost mainForm = new MainFormHost();
        EventRouter.Register(mainForm);
        try
        {
            Assert.True((bool)Call(dialog, "SaveSettings"));
            Assert.Empty(page.Codes);

            Call(dialog, "HandleInternalCommand", EventKind.UIInternal, (int)ActionKind.Modified, page, null);
            Assert.False((bool)Call(dialog, "SaveSettings"));
            Assert.Empty(mainForm.Kinds);
            page.Valid = true;
            Assert.True((bool)Call(dialog, "SaveSettings"));
            Assert.Equal(new[] { 4, 4, 2 }, page.Codes);
            Assert.Equal(EventKind.ConfigChange, Assert.Single(mainForm.Kinds));
        }
        finally
        {
            EventRouter.Register(null);
        }
    }

    [Fact]
    public void DownloadSettingsDialogStaysOpenWithoutAFolder()
    {
        SettingsForm2 dialog = Bare<SettingsForm2>();
        Set(dialog, "destPathTextBox", new TextBox());
        Label comment = new Label();
        Set(dialog, "commentLabel", comment);
        string[] choices = { "exchangeComboBox", "COMBOTYPE1", "instrumentComboBox", "NIFTY", "contractComboBox", "FNO" };
        for (int i = 0; i < choices.Length; i += 2)
        {
            ComboBox combo = new ComboBox();
            combo.Items.Add(choices[i + 1]);
            combo.SelectedIndex = 0;
            Set(dialog, choices[i], combo);
        }

        Call(dialog, "Button1_Click", null, EventArgs.Empty);
        Assert.Equal(DialogResult.None, dialog.DialogResult);
        Assert.Equal(MarketStrings.MissingInput, comment.Text);
    }

    [Fact]
    public void BackfillDialogReturnsWhenTheMainFormGivesNoRegistrationInfo()
    {
        AddTickerForm dialog = Bare<AddTickerForm>();
        Set(dialog, "daysTextBox", new TextBox { Text = "3" });
        EventRouter.Register(null);
        Task click = Task.Run(() => Call(dialog, "OnOkClick", null, EventArgs.Empty));
        Assert.True(click.Wait(5000));
    }
}
