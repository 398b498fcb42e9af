/*
 * Hosts one settings page in a fixed dialog with OK, Cancel and a hidden Apply button. The page
 * constructor picks the page from a SettingsPage value, sizes and titles the dialog for some
 * pages, and docks the page above the button bar inside hostPanel. Pages report edits through
 * HandleFeedCommand with an internal Modified action, which marks the dialog dirty. Saving asks
 * the page with internal command 4 whether it can save, sends command 2 when it can, and tells the
 * main form the configuration changed. Cancel asks for confirmation only while edits are unsaved.
 */
using System;
using System.Windows.Forms;

internal sealed class SettingsForm3 : Form , IWatchlistHost
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel panelMain;
    private System.Windows.Forms.Button buttonApply;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Panel panelDynamicSetting;
    /// <summary>
    /// Set by MarkDirty and by the page constructor's load result; cleared only after a successful
    /// save. It decides whether SaveSettings contacts the page and whether Cancel asks first.
    /// </summary>
    private bool isDirty;
    /// <summary>
    /// The page chosen by LoadSetting; stays null when no page matches, and SaveSettings sends its
    /// commands to it.
    /// </summary>
    private FormBase currentSetting;
    /// <summary>
    /// Created only by the page constructor, before InitializeComponent, because LoadSetting
    /// re-parents the designer panels into it.
    /// </summary>
    private System.Windows.Forms.Panel hostPanel;

    /// <summary>
    /// Builds the bare layout with no page and no hostPanel; LoadSetting is not called.
    /// </summary>
    public SettingsForm3()
    {
        InitializeComponent();
        isDirty = false;
    }
    public SettingsForm3(SettingsPage page) : this(page, null)
    {
    }
    /// <summary>
    /// The out argument writes isDirty directly, so a page whose load answers true starts the
    /// dialog dirty: OK then saves at once and Cancel asks for confirmation.
    /// </summary>
    public SettingsForm3(SettingsPage page, object argument)
    {
        hostPanel = new System.Windows.Forms.Panel();
        hostPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        InitializeComponent();
        LoadSetting(page, argument, out isDirty);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Lays out a 29-pixel bottom bar holding OK, Cancel and Apply at x = 88, 169 and 250, over a
    /// fill panel of 406 × 319, giving a client area of 406 × 348. Apply starts hidden.
    /// </summary>
    private void InitializeComponent()
    {
        panelMain = new System.Windows.Forms.Panel();
        buttonApply = new System.Windows.Forms.Button();
        buttonCancel = new System.Windows.Forms.Button();
        buttonOk = new System.Windows.Forms.Button();
        panelDynamicSetting = new System.Windows.Forms.Panel();
        panelMain.SuspendLayout();
        base.SuspendLayout();
        panelMain.Controls.Add(buttonApply);
        panelMain.Controls.Add(buttonCancel);
        panelMain.Controls.Add(buttonOk);
        panelMain.Dock = System.Windows.Forms.DockStyle.Bottom;
        panelMain.Location = new System.Drawing.Point(0, 319);
        panelMain.Name = StringTable.LookupString(130669213);
        panelMain.Size = new System.Drawing.Size(406, 29);
        panelMain.TabIndex = 1;
        buttonApply.Location = new System.Drawing.Point(250, 3);
        buttonApply.Name = StringTable.LookupString(130669186);
        buttonApply.Size = new System.Drawing.Size(75, 23);
        buttonApply.TabIndex = 0;
        buttonApply.Text = StringTable.LookupString(130669235);
        buttonApply.UseVisualStyleBackColor = true;
        buttonApply.Visible = false;
        buttonApply.Click += new System.EventHandler(this.ButtonApply_Click);
        buttonCancel.Location = new System.Drawing.Point(169, 3);
        buttonCancel.Name = StringTable.LookupString(130619462);
        buttonCancel.Size = new System.Drawing.Size(75, 23);
        buttonCancel.TabIndex = 0;
        buttonCancel.Text = StringTable.LookupString(130619510);
        buttonCancel.UseVisualStyleBackColor = true;
        buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
        buttonOk.Location = new System.Drawing.Point(88, 3);
        buttonOk.Name = StringTable.LookupString(130614797);
        buttonOk.Size = new System.Drawing.Size(75, 23);
        buttonOk.TabIndex = 0;
        buttonOk.Text = StringTable.LookupString(130614833);
        buttonOk.UseVisualStyleBackColor = true;
        buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
        panelDynamicSetting.Dock = System.Windows.Forms.DockStyle.Fill;
        panelDynamicSetting.Location = new System.Drawing.Point(0, 0);
        panelDynamicSetting.Name = StringTable.LookupString(130669223);
        panelDynamicSetting.Size = new System.Drawing.Size(406, 319);
        panelDynamicSetting.TabIndex = 2;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.ClientSize = new System.Drawing.Size(406, 348);
        base.Controls.Add(panelDynamicSetting);
        base.Controls.Add(panelMain);
        base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        base.Name = StringTable.LookupString(130669140);
        panelMain.ResumeLayout(false);
        base.ResumeLayout(false);
    }
    /// <summary>
    /// Receives commands through IWatchlistHost; each call is logged on entry and exit with its
    /// kind, and only UIInternal events are handled, all others returning null.
    /// </summary>
    public object HandleFeedCommand(EventKind kind, int command, object sender, object data)
    {
        object retval = null;
        object[] enterArgs = new object[1];
        enterArgs[0] = kind;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130669124), enterArgs);
        if (kind == EventKind.UIInternal)
        {
            retval = HandleInternalCommand(kind, command, sender, data);
        }
        object[] leaveArgs = new object[1];
        leaveArgs[0] = kind;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130669155), leaveArgs);
        return retval;
    }
    /// <summary>
    /// Hands the call to EventRouter.BeginCall with this form as the target and returns its async
    /// result.
    /// </summary>
    public DispatchAsyncResult StartDataJob(AsyncCallback callback, object state, EventKind kind, int command, object sender, object data)
    {
        return EventRouter.BeginCall(this, callback, state, kind, command, sender, data);
    }
    private object HandleInternalCommand(EventKind kind, int command, object sender, object data)
    {
        // command is read as an ActionKind. Only Modified marks the dialog dirty; every other
        // action returns null.
        ActionKind mode = (ActionKind)command;
        object retval = null;
        if (mode == ActionKind.Modified)
        {
            retval = MarkDirty(sender, data);
        }
        return retval;
    }
    /// <summary>
    /// Builds the page for the given SettingsPage and swaps it into the dialog; the
    /// symbol-selection pages also enlarge the dialog to 495 × 377 and several pages set the title.
    /// refreshed is false unless the MetaTrader page answers true.
    /// </summary>
    private void LoadSetting(SettingsPage page, object argument, out bool refreshed)
    {
        bool retVal = false;
        FormBase newSetting = null;
        refreshed = false;
        object returnD;
        switch (page)
        {
            case SettingsPage.GeneralSettings:
                newSetting = new OptionsForm(this);
                break;
            case SettingsPage.DebugSettings:
                newSetting = new OptionsPanel(this);
                break;
            case SettingsPage.ProxyServerSettings:
                newSetting = new ConnectionSettingsPage(this);
                break;
            case SettingsPage.AccountsSettings:
                newSetting = new CredentialsForm(this);
                break;
            case SettingsPage.SymbolMappingSetting:
                newSetting = new MappingEditorForm(this, argument);
                Text = StringTable.LookupString(130621809);
                break;
            case SettingsPage.WorldIndicesSettings:
                newSetting = new MainView(this);
                break;
            case SettingsPage.RTWatchlistYahoo:
                newSetting = new WatchlistEditor(this);
                break;
            case SettingsPage.RTWatchlistOdinDiet:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.RTWatchlistOdinClient:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.RTWatchlistAngelOdinDiet:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.RTWatchlistTraderTerminal:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.RTWatchlistTradeTiger:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.RTWatchlistNow:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.RTWatchlistNestTrader:
                newSetting = new SettingsPanel(this);
                break;
            case SettingsPage.MCXDirect:
                Size = new System.Drawing.Size(495, 377);
                newSetting = new SymbolSelectionForm(this, EntryKind.MCXDirect);
                Text = StringTable.LookupString(130621848);
                break;
            case SettingsPage.NCDEXDirect:
                Size = new System.Drawing.Size(495, 377);
                Text = StringTable.LookupString(130621499);
                newSetting = new SymbolSelectionForm(this, EntryKind.NCDEXDirect);
                break;
            case SettingsPage.CurDerDirect:
                Size = new System.Drawing.Size(495, 377);
                newSetting = new SymbolSelectionForm(this, EntryKind.CurrencyDer);
                Text = StringTable.LookupString(130621457);
                break;
            case SettingsPage.Equity:
                Size = new System.Drawing.Size(495, 377);
                newSetting = new SymbolSelectionForm(this, EntryKind.Equity);
                Text = StringTable.LookupString(130621552);
                break;
            case SettingsPage.FX:
                Size = new System.Drawing.Size(495, 377);
                newSetting = new SymbolSelectionForm(this, EntryKind.Forex);
                Text = StringTable.LookupString(130640259);
                break;
            case SettingsPage.WO:
                Size = new System.Drawing.Size(495, 377);
                newSetting = new SymbolSelectionForm(this, EntryKind.Yahoo);
                Text = StringTable.LookupString(130657067);
                break;
            case SettingsPage.FnODirect:
                Size = new System.Drawing.Size(495, 377);
                newSetting = new SymbolSelectionForm(this, EntryKind.FnODirect);
                Text = StringTable.LookupString(130621893);
                break;
            // No page is created, so this case ends in the warning below just like an unknown
            // page.
            case SettingsPage.OdinToCsvSettings:
                newSetting = null;
                break;
            case SettingsPage.RTDataDirectoryPIB:
                newSetting = new ReportPanel(this);
                break;
            case SettingsPage.RTDataDirectoryTraderTerminal:
                newSetting = new ReportPanel(this);
                break;
            case SettingsPage.ChartingSWAmibrokerTickDB:
                newSetting = new SetupPanel(this, StringTable.LookupString(130669065));
                Text = StringTable.LookupString(130624841);
                break;
            case SettingsPage.ChartingSWDroidTrader:
                newSetting = new SetupPanel(this, StringTable.LookupString(130621863));
                Text = StringTable.LookupString(130669095);
                break;
            case SettingsPage.ChartingSWZenranix:
                newSetting = new SetupPanel(this, StringTable.LookupString(130621623));
                Text = StringTable.LookupString(130621623);
                break;
            case SettingsPage.ChartingSWFCharts:
                newSetting = new SetupPanel(this, StringTable.LookupString(130626982));
                Text = StringTable.LookupString(130626982);
                break;
            case SettingsPage.ChartingSWNinjaTrader:
                newSetting = new SetupPanel(this, StringTable.LookupString(130621585));
                Text = StringTable.LookupString(130621585);
                break;
            case SettingsPage.ChartingSWMetaTrader:
                Text = StringTable.LookupString(130621682);
                // The MetaTrader settings are SetupPanel's DebugGroup: its values are stored under
                // this page's name, and it is the only group whose load can report defaults.
                newSetting = new SetupPanel(this, StringTable.LookupString(130554295));
                // A non-null answer must be a boxed bool, or the cast throws; it becomes retVal
                // and then the caller's isDirty.
                returnD = newSetting.HandleFeedCommand(EventKind.GetData, 0, this, null);
                if (returnD != null)
                {
                    retVal = (bool)returnD;
                }
                break;
            case SettingsPage.ChartingSWExcel:
                Text = StringTable.LookupString(130669520);
                newSetting = new SetupPanel(this, StringTable.LookupString(130669520));
                break;
            case SettingsPage.BackfillFolder:
                newSetting = new BackfillPage(this);
                break;
            case SettingsPage.YahooRelogin:
                newSetting = new CookieLoginForm(this);
                break;
            default:
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130669508), new object[0]);
                break;
        }
        // Without a page the warning is logged and the layout and currentSetting are left as they
        // were.
        if (newSetting == null)
        {
            object[] logArgs = new object[1];
            logArgs[0] = page;
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130669562), logArgs);
        }
        else
        {
            currentSetting = newSetting;
            // Empties both containers so only the new page is hosted.
            while (hostPanel.Controls.Count > 0)
            {
                hostPanel.Controls.RemoveAt(0);
            }
            while (panelDynamicSetting.Controls.Count > 0)
            {
                panelDynamicSetting.Controls.RemoveAt(0);
            }
            panelDynamicSetting.Controls.Add(currentSetting);
            currentSetting.Dock = System.Windows.Forms.DockStyle.Fill;
            // Removes the designer-added panels from the form so they can be re-parented under
            // hostPanel; they are added back in the designer's order, so the bottom bar docks
            // first and the fill panel takes the space above it.
            Controls.Clear();
            Controls.Add(hostPanel);
            hostPanel.Controls.Add(panelDynamicSetting);
            hostPanel.Controls.Add(panelMain);
            hostPanel.Visible = true;
        }
        refreshed = retVal;
    }
    /// <summary>
    /// Enables OK and Apply and returns a boxed true to the caller; Apply stays invisible, so only
    /// OK changes on screen.
    /// </summary>
    private object MarkDirty(object sender, object args)
    {
        object retval = null;
        isDirty = true;
        buttonOk.Enabled = true;
        buttonApply.Enabled = true;
        retval = true;
        return retval;
    }
    /// <summary>
    /// The dialog closes with OK only when the save succeeds; a refused save leaves it open and
    /// still dirty.
    /// </summary>
    private void ButtonOk_Click(object sender, System.EventArgs e)
    {
        bool saved = SaveSettings();
        if (saved)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
    /// <summary>
    /// With unsaved edits, answering No keeps the dialog open; answering Yes, or having no edits,
    /// closes it with Cancel without saving.
    /// </summary>
    private void ButtonCancel_Click(object sender, System.EventArgs e)
    {
        if (isDirty && MessageBox.Show(StringTable.LookupString(130669446), StringTable.LookupString(130663925), MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
        {
            return;
        }
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }
    /// <summary>
    /// Saves without closing and ignores whether the page refused.
    /// </summary>
    private void ButtonApply_Click(object sender, System.EventArgs e)
    {
        SaveSettings();
    }
    /// <summary>
    /// Returns true without contacting the page when nothing changed. Otherwise command 4's answer,
    /// which must be a boxed bool, decides whether to go on: on true the page gets command 2, the
    /// dirty flag clears and the main form receives a ConfigChange event with command -1; on false
    /// the dialog stays dirty and false is returned.
    /// </summary>
    private bool SaveSettings()
    {
        bool retVal = true;
        if (isDirty)
        {
            retVal = (bool)currentSetting.HandleFeedCommand(EventKind.UIInternal, 4, this, null);
            if (retVal)
            {
                currentSetting.HandleFeedCommand(EventKind.UIInternal, 2, this, null);
                isDirty = false;
                EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
            }
        }
        return retVal;
    }
}
