/*
 * Shows a panel of checkboxes that decides which module forms (SettingsForm4, PathSetupPanel,
 * CredentialsForm2, PathSetupForm2, SetupForm) a host keeps, and a singleton that polls tracked
 * sources, downloads each into a temporary file and folds the parsed price lines into per-symbol
 * records. The panel talks to its host only through HandleFeedCommand with EventKind.UIInternal
 * and a numeric code: 3 fetches the module list, 2 hands back the edited list, 4 fetches which
 * buttons to show, and 0, 1 and 6 relay button clicks. WatchlistManager guards its entry list with
 * a lock, and PollAll refreshes each entry once its retry counter reaches the entry's GetIndex
 * value. A refresh parses the downloaded file into the entry's records, then notifies the entry's
 * source host with TickData and the main form with WatchlistRefresh. ScheduleState is a separate
 * holder of a label, two times, a failure count and an enabled flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
/// <summary>
/// Each checkbox stands for one module form in the host's list, and toggling any of them rebuilds
/// that list. The install and manual buttons start hidden and are shown only by RefreshState when
/// the host reports the matching ButtonFlag.
/// </summary>
internal sealed class AlertOptionsPanel : FormBase
{
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label titleLabel;
    private System.Windows.Forms.Button installButton;
    private System.Windows.Forms.Label infoLabel;
    private System.Windows.Forms.CheckBox settingsCheckBox;
    private System.Windows.Forms.Label promptLabel;
    private System.Windows.Forms.CheckBox pathSetupCheckBox;
    private System.Windows.Forms.CheckBox settingsPanelCheckBox;
    private System.Windows.Forms.CheckBox pathSetupFormCheckBox;
    private System.Windows.Forms.CheckBox optionCheckBox;
    private System.Windows.Forms.Button optionButton;
    private System.Windows.Forms.Button manualButton;
    private System.Windows.Forms.CheckBox setupCheckBox;

    /// <summary>
    /// Every request this panel makes goes through this host, and the same host is passed to each
    /// module form created in OnModuleCheckedChanged.
    /// </summary>
    private IWatchlistHost host;
    internal AlertOptionsPanel(IWatchlistHost host)
    {
        this.InitializeComponent();
        this.host = host;
        // setupCheckBox starts visible only while AccountProvider.IsNotBusy() is true; the product
        // checks below can then hide it again whatever that result was.
        if (AccountProvider.IsNotBusy())
        {
            this.setupCheckBox.Visible = true;
        }
        else
        {
            this.setupCheckBox.Visible = false;
        }
        // The two product checks hide checkboxes in addition to the busy check above. Product 84
        // also hides settingsCheckBox, so for that product none of setupCheckBox,
        // settingsPanelCheckBox, pathSetupFormCheckBox or settingsCheckBox is shown.
        if (ClientTag.ProductId == 65)
        {
            this.setupCheckBox.Visible = false;
            this.settingsPanelCheckBox.Visible = false;
            this.pathSetupFormCheckBox.Visible = false;
        }
        if (ClientTag.ProductId == 84)
        {
            this.setupCheckBox.Visible = false;
            this.settingsPanelCheckBox.Visible = false;
            this.pathSetupFormCheckBox.Visible = false;
            this.settingsCheckBox.Visible = false;
        }
    }

    /// <summary>
    /// components is only disposed when it was set and disposal is explicit; base.Dispose always
    /// runs, so the child controls added in InitializeComponent are released by the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and sets their fixed positions. The install, option and manual buttons
    /// start with Visible = false. The five module checkboxes share OnModuleCheckedChanged, so
    /// changing any one of them runs the same full list sync. Layout is suspended until every
    /// control is added, which keeps the form from laying out part-way through.
    /// </summary>
    private void InitializeComponent()
    {
        this.titleLabel = new Label();
        this.installButton = new Button();
        this.infoLabel = new Label();
        this.settingsCheckBox = new CheckBox();
        this.promptLabel = new Label();
        this.pathSetupCheckBox = new CheckBox();
        this.settingsPanelCheckBox = new CheckBox();
        this.pathSetupFormCheckBox = new CheckBox();
        this.optionCheckBox = new CheckBox();
        this.optionButton = new Button();
        this.manualButton = new Button();
        this.setupCheckBox = new CheckBox();
        this.SuspendLayout();
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new Font(StringTable.LookupString(130625288), 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.titleLabel.Location = new Point(129, 3);
        this.titleLabel.Name = StringTable.LookupString(130622425);
        this.titleLabel.Size = new Size(117, 25);
        this.titleLabel.TabIndex = 0;
        this.titleLabel.Text = StringTable.LookupString(130633819);
        this.installButton.Location = new Point(331, 5);
        this.installButton.Name = StringTable.LookupString(130636541);
        this.installButton.Size = new Size(75, 23);
        this.installButton.TabIndex = 1;
        this.installButton.Text = StringTable.LookupString(130636515);
        this.installButton.UseVisualStyleBackColor = true;
        this.installButton.Visible = false;
        this.installButton.Click += new EventHandler(this.OnInstallButtonClick);
        this.infoLabel.BackColor = Color.FromArgb(255, 255, 192);
        this.infoLabel.Location = new Point(27, 31);
        this.infoLabel.Name = StringTable.LookupString(130615258);
        this.infoLabel.Size = new Size(363, 50);
        this.infoLabel.TabIndex = 2;
        this.infoLabel.Text = StringTable.LookupString(130633845);
        this.infoLabel.TextAlign = ContentAlignment.MiddleCenter;
        this.settingsCheckBox.AutoSize = true;
        this.settingsCheckBox.Location = new Point(44, 137);
        this.settingsCheckBox.Name = StringTable.LookupString(130634121);
        this.settingsCheckBox.Size = new Size(73, 17);
        this.settingsCheckBox.TabIndex = 3;
        this.settingsCheckBox.Text = StringTable.LookupString(130624841);
        this.settingsCheckBox.UseVisualStyleBackColor = true;
        this.settingsCheckBox.CheckedChanged += new EventHandler(this.OnModuleCheckedChanged);
        this.promptLabel.AutoSize = true;
        this.promptLabel.Location = new Point(41, 96);
        this.promptLabel.Name = StringTable.LookupString(130615198);
        this.promptLabel.Size = new Size(249, 13);
        this.promptLabel.TabIndex = 4;
        this.promptLabel.Text = StringTable.LookupString(130634170);
        this.pathSetupCheckBox.AutoSize = true;
        this.pathSetupCheckBox.Location = new Point(44, 155);
        this.pathSetupCheckBox.Name = StringTable.LookupString(130634098);
        this.pathSetupCheckBox.Size = new Size(76, 17);
        this.pathSetupCheckBox.TabIndex = 3;
        this.pathSetupCheckBox.Text = StringTable.LookupString(130621623);
        this.pathSetupCheckBox.UseVisualStyleBackColor = true;
        this.pathSetupCheckBox.CheckedChanged += new EventHandler(this.OnModuleCheckedChanged);
        this.settingsPanelCheckBox.AutoSize = true;
        this.settingsPanelCheckBox.Location = new Point(44, 191);
        this.settingsPanelCheckBox.Name = StringTable.LookupString(130634095);
        this.settingsPanelCheckBox.Size = new Size(84, 17);
        this.settingsPanelCheckBox.TabIndex = 3;
        this.settingsPanelCheckBox.Text = StringTable.LookupString(130634003);
        this.settingsPanelCheckBox.UseVisualStyleBackColor = true;
        this.settingsPanelCheckBox.CheckedChanged += new EventHandler(this.OnModuleCheckedChanged);
        this.pathSetupFormCheckBox.AutoSize = true;
        this.pathSetupFormCheckBox.Location = new Point(44, 173);
        this.pathSetupFormCheckBox.Name = StringTable.LookupString(130633996);
        this.pathSetupFormCheckBox.Size = new Size(90, 17);
        this.pathSetupFormCheckBox.TabIndex = 3;
        this.pathSetupFormCheckBox.Text = StringTable.LookupString(130634040);
        this.pathSetupFormCheckBox.UseVisualStyleBackColor = true;
        this.pathSetupFormCheckBox.CheckedChanged += new EventHandler(this.OnModuleCheckedChanged);
        this.optionCheckBox.AutoSize = true;
        this.optionCheckBox.Location = new Point(44, 238);
        this.optionCheckBox.Name = StringTable.LookupString(130634453);
        this.optionCheckBox.Size = new Size(132, 17);
        this.optionCheckBox.TabIndex = 5;
        this.optionCheckBox.Text = StringTable.LookupString(130634439);
        this.optionCheckBox.UseVisualStyleBackColor = true;
        this.optionCheckBox.CheckedChanged += new EventHandler(this.OnOptionCheckedChanged);
        this.optionButton.Location = new Point(186, 234);
        this.optionButton.Name = StringTable.LookupString(130637102);
        this.optionButton.Size = new Size(84, 23);
        this.optionButton.TabIndex = 6;
        this.optionButton.Text = StringTable.LookupString(130620473);
        this.optionButton.UseVisualStyleBackColor = true;
        this.optionButton.Visible = false;
        this.optionButton.Click += new EventHandler(this.OnOptionButtonClick);
        this.manualButton.Location = new Point(7, 7);
        this.manualButton.Name = StringTable.LookupString(130637067);
        this.manualButton.Size = new Size(75, 23);
        this.manualButton.TabIndex = 7;
        this.manualButton.Text = StringTable.LookupString(130637113);
        this.manualButton.UseVisualStyleBackColor = true;
        this.manualButton.Visible = false;
        this.manualButton.Click += new EventHandler(this.OnManualButtonClick);
        this.setupCheckBox.AutoSize = true;
        this.setupCheckBox.Location = new Point(44, 119);
        this.setupCheckBox.Name = StringTable.LookupString(130634488);
        this.setupCheckBox.Size = new Size(75, 17);
        this.setupCheckBox.TabIndex = 3;
        this.setupCheckBox.Text = StringTable.LookupString(130621863);
        this.setupCheckBox.UseVisualStyleBackColor = true;
        this.setupCheckBox.CheckedChanged += new EventHandler(this.OnModuleCheckedChanged);
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(255, 192, 255);
        this.Controls.Add(this.manualButton);
        this.Controls.Add(this.optionButton);
        this.Controls.Add(this.optionCheckBox);
        this.Controls.Add(this.promptLabel);
        this.Controls.Add(this.pathSetupFormCheckBox);
        this.Controls.Add(this.settingsPanelCheckBox);
        this.Controls.Add(this.pathSetupCheckBox);
        this.Controls.Add(this.setupCheckBox);
        this.Controls.Add(this.settingsCheckBox);
        this.Controls.Add(this.infoLabel);
        this.Controls.Add(this.installButton);
        this.Controls.Add(this.titleLabel);
        this.Name = StringTable.LookupString(130634391);
        this.Size = new Size(410, 276);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Logs entry and exit with the event kind and only reacts to EventKind.UIInternal. Any other
    /// kind just logs twice and returns null. The result is always null, because HandleUIAction
    /// never returns anything else.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        object result = null;
        string text = StringTable.LookupString(130634380);
        object[] array = new object[] { kind };
        Logger.WriteMessage(LogLevel.Debug, text, array);
        if (kind == EventKind.UIInternal)
        {
            result = this.HandleUIAction(code, data);
        }
        text = StringTable.LookupString(130634327);
        array = new object[] { kind };
        Logger.WriteMessage(LogLevel.Debug, text, array);
        return result;
    }

    /// <summary>
    /// The code and data arguments are ignored: any UIInternal command sent to this panel leads to
    /// the same RefreshState call.
    /// </summary>
    private object HandleUIAction(int code, object data)
    {
        object result = null;
        this.RefreshState();
        return result;
    }

    /// <summary>
    /// Asks the host (code 4) for the buttons to show and turns on the install and manual buttons
    /// that appear in the answer. It never hides them; OnModuleCheckedChanged hides both before
    /// calling here, so after a module change only the flags the host reports now stay visible.
    /// </summary>
    private void RefreshState()
    {
        List<ButtonFlag> list = null;
        // The answer is cast with as, so a reply of any other type is treated like null and ends
        // the method at the empty check below.
        object response = this.host.HandleFeedCommand(EventKind.UIInternal, 4, this, null);
        list = (response as List<ButtonFlag>);
        // Product 83 hides four of the module checkboxes on every refresh, not only at
        // construction, and this happens before the empty check, so it applies even when the host
        // reports no buttons.
        if (ClientTag.ProductId == 83)
        {
            this.setupCheckBox.Visible = false;
            this.pathSetupCheckBox.Visible = false;
            this.pathSetupFormCheckBox.Visible = false;
            this.settingsPanelCheckBox.Visible = false;
        }
        // With no button flags the method returns here, so the folder setup further down runs only
        // when the host reported at least one flag.
        if (list == null || list.Count == 0)
        {
            return;
        }
        foreach (ButtonFlag current in list)
        {
            if (current == ButtonFlag.Install)
            {
                this.installButton.Visible = true;
            }
            if (current == ButtonFlag.Manual)
            {
                this.manualButton.Visible = true;
            }
        }
        // Makes sure a folder path is stored: when the stored string is null or empty, a subfolder
        // under ConfigStore2's folder is created if it is missing and its path is saved, so later
        // calls find a non-empty value and skip this block.
        string text = AccountProvider.GetStringF();
        if (string.IsNullOrEmpty(text))
        {
            text = ConfigStore2.GetFolderPath();
            text = Path.Combine(text, StringTable.LookupString(130634361));
            if (!Directory.Exists(text))
            {
                Directory.CreateDirectory(text);
            }
            AccountProvider.SetStringF(text);
        }
    }

    /// <summary>
    /// Shared handler for the five module checkboxes. It fetches the host's module list (code 3),
    /// adds or removes one form of each type so the list matches the checkbox states, and hands the
    /// list back (code 2). The host must return a non-null List&lt;FormBase&gt;, since the loop
    /// below walks it directly.
    /// </summary>
    private void OnModuleCheckedChanged(object sender, EventArgs e)
    {
        List<FormBase> modules = null;
        modules = (this.host.HandleFeedCommand(EventKind.UIInternal, 3, this, null) as List<FormBase>);
        SettingsForm4 settingsForm = null;
        PathSetupPanel pathSetupPanel = null;
        CredentialsForm2 settingsPanel = null;
        PathSetupForm2 pathSetupForm = null;
        SetupForm setupForm = null;
        // Finds the existing instance of each module type. If the list holds two forms of the same
        // type, the later one is the one found and removed below, and the earlier stays.
        foreach (FormBase current in modules)
        {
            SetupForm asSetupForm = current as SetupForm;
            if (asSetupForm != null)
            {
                setupForm = asSetupForm;
            }
            SettingsForm4 asSettingsForm = current as SettingsForm4;
            if (asSettingsForm != null)
            {
                settingsForm = asSettingsForm;
            }
            PathSetupPanel asPathSetupPanel = current as PathSetupPanel;
            if (asPathSetupPanel != null)
            {
                pathSetupPanel = asPathSetupPanel;
            }
            CredentialsForm2 asSettingsPanel = current as CredentialsForm2;
            if (asSettingsPanel != null)
            {
                settingsPanel = asSettingsPanel;
            }
            PathSetupForm2 asPathSetupForm = current as PathSetupForm2;
            if (asPathSetupForm != null)
            {
                pathSetupForm = asPathSetupForm;
            }
        }
        // Each of the five blocks below follows the same rule: checked with no instance adds a new
        // form built with this host, unchecked with an instance removes it, and the other two
        // cases leave the list as it is. This makes repeated events for an unchanged checkbox
        // harmless.
        if (this.settingsCheckBox.Checked)
        {
            if (settingsForm == null)
            {
                modules.Add(new SettingsForm4(this.host));
            }
        }
        else
        {
            if (settingsForm != null)
            {
                modules.Remove(settingsForm);
            }
        }
        if (this.pathSetupCheckBox.Checked)
        {
            if (pathSetupPanel == null)
            {
                modules.Add(new PathSetupPanel(this.host));
            }
        }
        else
        {
            if (pathSetupPanel != null)
            {
                modules.Remove(pathSetupPanel);
            }
        }
        if (this.settingsPanelCheckBox.Checked)
        {
            if (settingsPanel == null)
            {
                modules.Add(new CredentialsForm2(this.host));
            }
        }
        else
        {
            if (settingsPanel != null)
            {
                modules.Remove(settingsPanel);
            }
        }
        if (this.pathSetupFormCheckBox.Checked)
        {
            if (pathSetupForm == null)
            {
                modules.Add(new PathSetupForm2(this.host));
            }
        }
        else
        {
            if (pathSetupForm != null)
            {
                modules.Remove(pathSetupForm);
            }
        }
        if (this.setupCheckBox.Checked)
        {
            if (setupForm == null)
            {
                modules.Add(new SetupForm(this.host));
            }
        }
        else
        {
            if (setupForm != null)
            {
                modules.Remove(setupForm);
            }
        }
        // The edited list goes back to the host before the buttons are hidden and re-read, so the
        // flags that RefreshState fetches describe the new module set.
        this.host.HandleFeedCommand(EventKind.UIInternal, 2, this, modules);
        this.installButton.Visible = false;
        this.manualButton.Visible = false;
        this.RefreshState();
    }

    /// <summary>
    /// The option button's visibility follows the checkbox, and the new state is saved through
    /// AccountProvider.SetFlagF each time it changes.
    /// </summary>
    private void OnOptionCheckedChanged(object sender, EventArgs e)
    {
        if (this.optionCheckBox.Checked)
        {
            this.optionButton.Visible = true;
        }
        else
        {
            this.optionButton.Visible = false;
        }
        AccountProvider.SetFlagF(this.optionCheckBox.Checked);
    }

    /// <summary>
    /// The three click handlers only forward a code to the host (6 for the option button, 0 for
    /// install, 1 for manual) and drop the host's reply.
    /// </summary>
    private void OnOptionButtonClick(object sender, EventArgs e)
    {
        this.host.HandleFeedCommand(EventKind.UIInternal, 6, this, null);
    }

    private void OnInstallButtonClick(object sender, EventArgs e)
    {
        this.host.HandleFeedCommand(EventKind.UIInternal, 0, this, null);
    }

    private void OnManualButtonClick(object sender, EventArgs e)
    {
        this.host.HandleFeedCommand(EventKind.UIInternal, 1, this, null);
    }
}
/// <summary>
/// Plain holder with paired getters and setters and no checks. Construction sets lastUpdate to the
/// current local time and failureCount to 0, and enabled starts false until SetEnabled is called.
/// </summary>
internal sealed class ScheduleState
{
    private string label;
    private DateTime startTime;
    private DateTime lastUpdate;
    private int failureCount;
    private bool enabled;
    internal ScheduleState(string label, DateTime startTime)
    {
        this.label = label;
        this.startTime = startTime;
        this.lastUpdate = DateTime.Now;
        this.failureCount = 0;
    }

    internal string GetLabel()
    {
        return this.label;
    }

    internal void SetLabel(string value)
    {
        this.label = value;
    }

    internal DateTime GetStartTime()
    {
        return this.startTime;
    }

    internal void SetStartTime(DateTime value)
    {
        this.startTime = value;
    }

    internal DateTime GetLastUpdate()
    {
        return this.lastUpdate;
    }

    internal void SetLastUpdate(DateTime value)
    {
        this.lastUpdate = value;
    }

    internal int GetFailureCount()
    {
        return this.failureCount;
    }

    internal void SetFailureCount(int value)
    {
        this.failureCount = value;
    }

    internal bool IsEnabled()
    {
        return this.enabled;
    }

    internal void SetEnabled(bool value)
    {
        this.enabled = value;
    }
}
/// <summary>
/// Process-wide singleton that holds the tracked entries. Adding or removing entries notifies the
/// main form with WatchlistChanged, PollAll decides per entry when to refresh, and each refresh
/// downloads, parses and updates that entry's records.
/// </summary>
internal sealed class WatchlistManager
{
    private static WatchlistManager instance;

    /// <summary>
    /// Local time minus UTC in whole seconds, set when the single instance is built. ParseQuoteFile
    /// uses it as the offset for FX entries and to shift the current time for Stock entries.
    /// </summary>
    private static int utcOffsetSeconds;

    private List<TrackedItem> entries = new List<TrackedItem>();

    /// <summary>
    /// The two fixed dates are one second apart, so num is the tick count of one second
    /// (10,000,000). Dividing the local-minus-UTC tick gap by it gives seconds; for a machine at
    /// UTC+2 the result is 7200. The value is taken once, so a later daylight-saving change is not
    /// picked up.
    /// </summary>
    private WatchlistManager()
    {
        DateTime dateTime = new DateTime(2010, 1, 1, 1, 1, 1);
        DateTime dateTime2 = new DateTime(2010, 1, 1, 1, 1, 2);
        long num = dateTime2.Ticks - dateTime.Ticks;
        DateTime now = DateTime.Now;
        DateTime dateTime3 = now.ToUniversalTime();
        WatchlistManager.utcOffsetSeconds = (int)((now.Ticks - dateTime3.Ticks) / num);
    }

    static WatchlistManager()
    {
    }

    /// <summary>
    /// Creation happens under a lock on the type object, so two threads calling at once still get a
    /// single instance, and with it a single utcOffsetSeconds computation.
    /// </summary>
    internal static WatchlistManager GetInstance()
    {
        lock (typeof(WatchlistManager))
        {
            if (WatchlistManager.instance == null)
            {
                WatchlistManager.instance = new WatchlistManager();
            }
        }
        return WatchlistManager.instance;
    }

    /// <summary>
    /// The entry list is locked only for the Add; the main form is notified after the lock is
    /// released, so its handler can call back into this class without waiting on its own lock.
    /// </summary>
    internal void AddEntry(TickMessage message, string key, IWatchlistHost host, int interval, SourceKind kind)
    {
        TrackedItem item = new TrackedItem(message, key, host, interval, kind);
        lock (this)
        {
            this.entries.Add(item);
        }
        EventRouter.CallMainForm(EventKind.WatchlistChanged, -1, this, null);
    }

    /// <summary>
    /// Removes every entry whose source equals the given host. The loop runs from the end so that
    /// RemoveAt does not shift entries that have not been checked yet.
    /// </summary>
    internal void RemoveEntries(IWatchlistHost host)
    {
        lock (this)
        {
            for (int i = this.entries.Count - 1; i >= 0; i--)
            {
                TrackedItem entry = this.entries[i];
                if (entry.GetSource().Equals(host))
                {
                    this.entries.RemoveAt(i);
                }
            }
        }
        EventRouter.CallMainForm(EventKind.WatchlistChanged, -1, this, null);
    }

    /// <summary>
    /// Builds a new list, one ItemKey per record across all entries, with the record's title passed
    /// as both of the first two arguments. Callers get a snapshot, so later changes to the entries
    /// do not change it.
    /// </summary>
    internal List<ItemKey> GetWatchEntries()
    {
        List<ItemKey> list = new List<ItemKey>();
        lock (this)
        {
            foreach (TrackedItem entry in this.entries)
            {
                foreach (TrackRecord current in entry.GetItem().GetItems())
                {
                    ItemKey item = new ItemKey(current.Title(), current.Title(), current.ShortTitle());
                    list.Add(item);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Walks the entries by position and takes the lock only to read one entry at a time, so the
    /// slow download in RefreshEntry runs without holding the lock. The bound is checked against
    /// the current count on every pass, so the loop stops cleanly even if the list shrank
    /// meanwhile.
    /// </summary>
    internal void PollAll()
    {
        int num = 0;
        while (true)
        {
            TrackedItem entry = null;
            lock (this)
            {
                if (num > this.entries.Count - 1)
                {
                    break;
                }
                entry = this.entries[num];
                num++;
            }
            // The counter throttles refreshes: if it starts at 0 and GetIndex returns 3, the first
            // three polls only count it up to 3, and the fourth resets it to 0 and refreshes, so
            // the entry is fetched on every fourth poll.
            if (entry.GetRetryCount() >= entry.GetIndex())
            {
                entry.SetRetryCount(0);
                this.RefreshEntry(entry);
            }
            else
            {
                entry.SetRetryCount(entry.GetRetryCount() + 1);
            }
        }
    }

    /// <summary>
    /// Downloads the entry's key into a new temp file, parses it into the entry's records, deletes
    /// the file and raises two notifications. Any exception in these steps is caught and logged,
    /// and then the notifications for that entry are not sent.
    /// </summary>
    private void RefreshEntry(TrackedItem entry)
    {
        try
        {
            LoginService session = LoginService.AcquireSession(false);
            entry.GetItem().GetByteCount();
            string text = Path.GetTempFileName();
            session.DownloadPage(entry.GetKey(), StringTable.LookupString(130640935), text, true);
            this.ParseQuoteFile(entry, text);
            File.Delete(text);
            TickMessage message = entry.GetItem();
            // Adds one to the message's TotalBytes value for each refresh that reaches this point.
            message.SetTotalBytes(message.GetTotalBytes() + 1L);
            // The entry's own source host gets the whole TrackedItem with TickData, and the main
            // form gets only its TickMessage with WatchlistRefresh.
            entry.GetSource().HandleFeedCommand(EventKind.TickData, -1, this, entry);
            EventRouter.CallMainForm(EventKind.WatchlistRefresh, -1, this, entry.GetItem());
        }
        catch (Exception)
        {
            string messageText = StringTable.LookupString(130549603);
            object[] array = new object[]
            {
                LogLevel.Error
            };
            Logger.Info(messageText, array);
        }
    }

    /// <summary>
    /// Each line of the file updates one record: the nth line that is read goes to GetItems()[n].
    /// For that reason every path that skips a line still increments index, so the next line keeps
    /// pairing with the next record. Fields are price, date and time, plus a fourth value for Stock
    /// entries.
    /// </summary>
    private void ParseQuoteFile(TrackedItem entry, string path)
    {
        FileStream fileStream = null;
        StreamReader streamReader = null;
        try
        {
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            streamReader = new StreamReader(fileStream);
            string line = null;
            int index = 0;
            // Only a decimal point and an exponent are allowed; with no sign or thousands flag,
            // negative values and grouped digits fail to parse. The same style and a looked-up
            // culture are used for every float parse below.
            NumberStyles numberStyles = NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;
            while ((line = streamReader.ReadLine()) != null)
            {
                line = line.Trim();
                Logger.WriteMessage(LogLevel.Info, line, new object[0]);
                string[] fields = line.Split(StringTable.LookupString(130629322).ToCharArray());
                if (fields == null)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130549530), new object[0]);
                    index++;
                }
                else
                {
                    string datePart = null;
                    string timePart = null;
                    string priceText = null;
                    string extraText = null;
                    float price = 0f;
                    float extraValue = 0f;
                    switch (entry.GetStatus())
                    {
                        // Stock lines need exactly four fields and the fourth must parse as a
                        // float into extraValue. FX lines need exactly three, so extraValue stays
                        // 0 for them.
                        case SourceKind.Stock:
                            {
                                if (fields.Length != 4)
                                {
                                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130549530), new object[0]);
                                    index++;
                                    continue;
                                }
                                extraText = fields[3];
                                if (!float.TryParse(extraText, numberStyles, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out extraValue))
                                {
                                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670348), new object[0]);
                                    index++;
                                    continue;
                                }
                                break;
                            }
                        case SourceKind.FX:
                            {
                                if (fields.Length != 3)
                                {
                                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130549530), new object[0]);
                                    index++;
                                    continue;
                                }
                                break;
                            }
                        default:
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130549563), new object[0]);
                                break;
                            }
                    }
                    priceText = fields[0];
                    datePart = fields[1];
                    timePart = fields[2];
                    if (string.IsNullOrEmpty(priceText) || string.IsNullOrEmpty(datePart) || string.IsNullOrEmpty(timePart))
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130554064), new object[0]);
                        index++;
                    }
                    else
                    {
                        // Surrounding spaces, tabs and double quotes are removed from the date and
                        // time only. The price field is passed to float.TryParse without this
                        // trimming.
                        datePart = datePart.Trim(new char[]
                        {
                            ' ',
                            '\t',
                            '"'
                        });
                        timePart = timePart.Trim(new char[]
                        {
                            ' ',
                            '\t',
                            '"'
                        });
                        // The joined date and time text is stored as the record's Tag once a
                        // timestamp is accepted. A later line with the same text then reuses the
                        // stored timestamp instead of parsing it again.
                        string stamp = datePart + StringTable.LookupString(130549804) + timePart;
                        TrackRecord record = entry.GetItem().GetItems()[index];
                        // For Stock, when the record's LatestValue is above the new fourth field,
                        // the record is lowered to the new value and this line's price is not
                        // applied. For example, 5000 stored and 3000 read sets 3000 and skips to
                        // the next line.
                        if (entry.GetStatus() == SourceKind.Stock && record.LatestValue() > extraValue)
                        {
                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130554059), new object[0]);
                            record.LatestValue(extraValue);
                            index++;
                        }
                        else
                        {
                            if (!float.TryParse(priceText, numberStyles, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out price))
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670443), new object[0]);
                                index++;
                            }
                            else
                            {
                                DateTime timestamp;
                                // The cached timestamp is reused only if the Tag text matches and
                                // that timestamp falls in the current year; otherwise the date and
                                // time are parsed from the text again.
                                if (record.Tag() != null && record.Tag().ToString().Equals(stamp) && record.Timestamp().Year == DateTime.Now.Year)
                                {
                                    timestamp = record.Timestamp();
                                }
                                else
                                {
                                    // The date is read as month/day/year, so "3/7/2024" gives
                                    // month 3, day 7 and year 2024.
                                    string[] parts = datePart.Split(new char[]
                                    {
                                        '/'
                                    });
                                    if (parts.Length != 3)
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561706), new object[]
                                        {
                                            datePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    int month = 0;
                                    int day = 0;
                                    int year = 0;
                                    if (!int.TryParse(parts[0], out month))
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561609), new object[]
                                        {
                                            datePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    if (!int.TryParse(parts[1], out day))
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561647), new object[]
                                        {
                                            datePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    if (!int.TryParse(parts[2], out year))
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561539), new object[]
                                        {
                                            datePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    // The time must be hours:minutes followed by a two-character
                                    // suffix, for example "9:45" plus two letters: minuteText is
                                    // "45" and suffix is the last two characters.
                                    parts = timePart.Split(new char[]
                                    {
                                        ':'
                                    });
                                    if (parts.Length != 2)
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561574), new object[]
                                        {
                                            timePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    int hour = 0;
                                    int minute = 0;
                                    int length = parts[1].Length;
                                    string minuteText = parts[1].Substring(0, length - 2);
                                    string suffix = parts[1].Substring(length - 2, 2);
                                    if (!int.TryParse(parts[0], out hour))
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561989), new object[]
                                        {
                                            timePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    if (!int.TryParse(minuteText, out minute))
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130562023), new object[]
                                        {
                                            timePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    // The first suffix maps hour 12 to 0 and keeps 1 to 11 as they
                                    // are. The second adds 12 to hours below 12, so 3 becomes 15
                                    // and 12 stays 12. Any other suffix skips the line.
                                    if (string.Compare(suffix, StringTable.LookupString(130561926), true) == 0)
                                    {
                                        if (hour >= 12)
                                        {
                                            hour -= 12;
                                        }
                                    }
                                    else if (string.Compare(suffix, StringTable.LookupString(130649150), true) == 0)
                                    {
                                        if (hour < 12)
                                        {
                                            hour += 12;
                                        }
                                    }
                                    else
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130562023), new object[]
                                        {
                                            timePart
                                        });
                                        index++;
                                        continue;
                                    }
                                    // For Stock, the offset comes from the record's title through
                                    // MarketCodeResolver; for FX it is the local UTC offset. Any
                                    // offset at or below -36000 skips the line.
                                    int serverOffset = LoginService.GetTimeZoneOffset();
                                    int marketOffset = 0;
                                    if (entry.GetStatus() == SourceKind.Stock)
                                    {
                                        marketOffset = MarketCodeResolver.GetMarketCode(record.Title());
                                    }
                                    else
                                    {
                                        marketOffset = WatchlistManager.utcOffsetSeconds;
                                    }
                                    if (marketOffset <= -36000)
                                    {
                                        index++;
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130554000), new object[]
                                        {
                                            record.CurrentPrice(),
                                            price
                                        });
                                        continue;
                                    }
                                    // Month, day, hour or minute values out of range make the
                                    // DateTime constructor throw, which jumps to the general catch
                                    // and ends parsing of the rest of the file.
                                    timestamp = new DateTime(year, month, day, hour, minute, 0);
                                    // Moves the parsed time by marketOffset minus serverOffset
                                    // seconds. For example, 7200 and -18000 add 25200 seconds,
                                    // seven hours.
                                    timestamp = timestamp.AddSeconds((double)(marketOffset - serverOffset));
                                    // A time more than one minute ahead of now is taken to belong
                                    // to the day before. If it is still ahead after going back one
                                    // day, the line is skipped without updating the record.
                                    if (entry.GetStatus() == SourceKind.FX)
                                    {
                                        if (timestamp > DateTime.Now.AddMinutes(1.0))
                                        {
                                            timestamp = timestamp.AddDays(-1.0);
                                            if (timestamp > DateTime.Now.AddMinutes(1.0))
                                            {
                                                index++;
                                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130558608), new object[]
                                                {
                                                    timestamp.ToString()
                                                });
                                                continue;
                                            }
                                        }
                                    }
                                    if (entry.GetStatus() == SourceKind.Stock)
                                    {
                                        // For Stock, the first future check compares against the
                                        // current time shifted by the local offset minus the
                                        // market offset; the second check after going back one day
                                        // compares against plain local time.
                                        DateTime marketNow = DateTime.Now.AddSeconds((double)(WatchlistManager.utcOffsetSeconds - marketOffset));
                                        if (timestamp > marketNow.AddMinutes(1.0))
                                        {
                                            timestamp = timestamp.AddDays(-1.0);
                                            if (timestamp > DateTime.Now.AddMinutes(1.0))
                                            {
                                                index++;
                                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130558608), new object[]
                                                {
                                                    timestamp.ToString()
                                                });
                                                continue;
                                            }
                                        }
                                    }
                                    // The Tag is set only after a freshly parsed timestamp passes
                                    // every check, so a rejected line never becomes the cached
                                    // stamp.
                                    record.Tag(stamp);
                                }
                                // A price above 100000 logs an error and leaves the method, so
                                // none of the remaining lines in the file are applied.
                                if (price > 1E+05f)
                                {
                                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561876), new object[0]);
                                    index++;
                                    return;
                                }
                                // The change is signed: 50 to 56 is +12 percent and is rejected,
                                // leaving 50, while 50 to 40 is -20 percent and is accepted. A
                                // record with no positive current price takes the first price it
                                // gets with no check.
                                if (record.CurrentPrice() > 0f)
                                {
                                    float change = (price - record.CurrentPrice()) * 100f / record.CurrentPrice();
                                    if ((double)change <= 10.0)
                                    {
                                        record.CurrentPrice(price);
                                        record.LatestValue(extraValue);
                                    }
                                    else
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670368), new object[]
                                        {
                                            record.CurrentPrice(),
                                            price
                                        });
                                    }
                                }
                                else
                                {
                                    record.CurrentPrice(price);
                                    record.LatestValue(extraValue);
                                }
                                // A new timestamp starts a fresh bar: close, high, low and open
                                // all become the price, AverageValue restarts from Delta(), and FX
                                // records are locked. A repeated timestamp updates close, extends
                                // high or low, and adds Delta() to AverageValue, and FX records
                                // are unlocked.
                                if (record.Timestamp() != timestamp)
                                {
                                    record.CloseValue(price);
                                    record.HighValue(price);
                                    record.LowValue(price);
                                    record.OpenValue(price);
                                    record.AverageValue(record.Delta());
                                    record.Timestamp(timestamp);
                                    if (entry.GetStatus() == SourceKind.FX)
                                    {
                                        record.IsLocked(true);
                                    }
                                }
                                else
                                {
                                    record.CloseValue(price);
                                    // The low is tested only when the price is not a new high; a
                                    // single price cannot be both above the high and below the low
                                    // while low is at most high.
                                    if (price > record.HighValue())
                                    {
                                        record.HighValue(price);
                                    }
                                    else
                                    {
                                        if (price < record.LowValue())
                                        {
                                            record.LowValue(price);
                                        }
                                    }
                                    record.AverageValue(record.AverageValue() + record.Delta());
                                    record.Timestamp(timestamp);
                                    if (entry.GetStatus() == SourceKind.FX)
                                    {
                                        record.IsLocked(false);
                                    }
                                }
                                // A record that reaches this point is flagged with HasAlert(true),
                                // and the line counter moves on to the next record.
                                record.HasAlert(true);
                                index++;
                            }
                        }
                    }
                }
            }
        }
        catch (WebException ex)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130554023), new object[]
            {
                ex.Message,
                ex.StackTrace
            });
        }
        catch (NotSupportedException ex2)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130554023), new object[]
            {
                ex2.Message,
                ex2.StackTrace
            });
        }
        catch (Exception ex3)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130554023), new object[]
            {
                ex3.Message,
                ex3.StackTrace
            });
        }
        finally
        {
            // Runs on every exit, including the early return for a too-high price. The file stream
            // is closed before the reader that wraps it is disposed, so the temp file is released
            // before RefreshEntry deletes it.
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
            }
            if (streamReader != null)
            {
                streamReader.Dispose();
            }
        }
    }
}
