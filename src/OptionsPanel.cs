/*
 * Settings page that shows three account flags as check boxes and writes them back to
 * AccountProvider when the host sends Ok or Apply. Any box change marks the page dirty and tells
 * the host the page was modified. SaveSettings writes only while the page is dirty and then clears
 * the mark, so repeated Apply calls without edits write nothing. Cancel writes nothing and returns
 * true.
 */
using System;
using System.Windows.Forms;

internal sealed class OptionsPanel : FormBase {

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.CheckBox eq_checkbox_5;
    private System.Windows.Forms.CheckBox eq_checkbox_4;
    private System.Windows.Forms.CheckBox eq_checkbox_10;
    private IWatchlistHost mtCmSettings;
    private bool eq_is_updted;
    /// <summary>
    /// The host is stored before the boxes are loaded because setting Checked in InitSettingsDock
    /// can raise CheckedChanged, whose handler calls the host. The dirty flag is then cleared so
    /// that loading the stored values does not count as an edit.
    /// </summary>
    internal OptionsPanel(IWatchlistHost cs) {
        mtCmSettings = cs;
        InitializeComponent();
        InitSettingsDock();
        this.eq_is_updted = false;
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Event Handlers

    private void InitializeComponent() {
        this.eq_checkbox_5 = new System.Windows.Forms.CheckBox();
        this.eq_checkbox_4 = new System.Windows.Forms.CheckBox();
        this.eq_checkbox_10 = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();
        // 
        // eq_checkbox_5
        // 
        this.eq_checkbox_5.Location = new System.Drawing.Point(22, 60);
        this.eq_checkbox_5.Name = StringTable.LookupString(130575387);
        this.eq_checkbox_5.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.eq_checkbox_5.Size = new System.Drawing.Size(141, 18);
        this.eq_checkbox_5.TabIndex = 5;
        this.eq_checkbox_5.Text = StringTable.LookupString(130575408);
        this.eq_checkbox_5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.eq_checkbox_5.UseVisualStyleBackColor = true;
        this.eq_checkbox_5.CheckedChanged += new System.EventHandler(this.ew_checkedChanged);
        // 
        // eq_checkbox_4
        // 
        this.eq_checkbox_4.Location = new System.Drawing.Point(22, 17);
        this.eq_checkbox_4.Name = StringTable.LookupString(130575831);
        this.eq_checkbox_4.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.eq_checkbox_4.Size = new System.Drawing.Size(141, 18);
        this.eq_checkbox_4.TabIndex = 4;
        this.eq_checkbox_4.Text = StringTable.LookupString(130575810);
        this.eq_checkbox_4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.eq_checkbox_4.UseVisualStyleBackColor = true;
        this.eq_checkbox_4.CheckedChanged += new System.EventHandler(this.ew_checkedChanged);
        // 
        // eq_checkbox_10
        // 
        this.eq_checkbox_10.Location = new System.Drawing.Point(22, 38);
        this.eq_checkbox_10.Name = StringTable.LookupString(130575871);
        this.eq_checkbox_10.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.eq_checkbox_10.Size = new System.Drawing.Size(141, 18);
        this.eq_checkbox_10.TabIndex = 6;
        this.eq_checkbox_10.Text = StringTable.LookupString(130575767);
        this.eq_checkbox_10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.eq_checkbox_10.UseVisualStyleBackColor = true;
        this.eq_checkbox_10.CheckedChanged += new System.EventHandler(this.ew_checkedChanged);
        // 
        // OptionsPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.eq_checkbox_10);
        this.Controls.Add(this.eq_checkbox_5);
        this.Controls.Add(this.eq_checkbox_4);
        this.Name = StringTable.LookupString(130625963);
        this.Size = new System.Drawing.Size(406, 266);
        this.ResumeLayout(false);

    }
    
    public override object HandleFeedCommand(EventKind action, int moduleid, object control, object data) {
        object retValue = null;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130575756), new object[] { action });

        if (action == EventKind.UIInternal)
            retValue = UIInternalProcess(moduleid, data);

        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130575791), new object[] { action });
        return retValue;
    }

    private object UIInternalProcess(int moduleid, object data) {
        object retValue = null;
        ActionKind moduleId = (ActionKind)moduleid;
        switch (moduleId) {
            case ActionKind.Ok:
                retValue = SaveSettings();
                break;
            case ActionKind.Cancel:
                retValue = true;
                break;
            case ActionKind.Apply:
                retValue = SaveSettings();
                break;
            case ActionKind.Validate:
                retValue = ValidateSettings();
                break;
        }
        // Unlisted action values, including Modified, fall through and return null.
        return retValue;
    }
    #endregion

    #region Methods

    private void InitSettingsDock()
    {
        this.eq_checkbox_4.Checked = AccountProvider.GetFlagA();
        this.eq_checkbox_5.Checked = AccountProvider.GetFlagB();
        this.eq_checkbox_10.Checked = AccountProvider.ReadAcceptedFlag();
    }

    private bool ValidateSettings() {
        return true;
    }

    private bool SaveSettings() {
        // When nothing changed the writes are skipped but true is still returned, so Ok and Apply
        // succeed either way.
        if (eq_is_updted) {
            AccountProvider.SetFlagA(this.eq_checkbox_4.Checked);
            AccountProvider.SetFlagB(this.eq_checkbox_5.Checked);
            AccountProvider.WriteAcceptedFlag(this.eq_checkbox_10.Checked);
            eq_is_updted = false;
        }
        return true;
    }

    #endregion

    #region EventHandlers

    private void ew_checkedChanged(object sender, EventArgs e) {
        eq_is_updted = true;
        mtCmSettings.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
    }

    #endregion
}
