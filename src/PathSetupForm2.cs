/*
 * Lets the user pick a folder path and a checkbox setting, then stores both through
 * AccountProvider before sending the host a numbered UIInternal command for whichever button was
 * clicked. The folder box starts with the configured path, or with the install directory when none
 * is set. The host decides which of the three action buttons appear by answering a query this form
 * sends when the host issues the couldnotfindNCDEXCodesCsv action.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The <see cref="PathSetupForm2"/> class.
/// </summary>
internal sealed class PathSetupForm2 : FormBase
{
    #region Fields

    /// <summary>
    /// Host that is queried for the buttons to show and notified of each action button click.
    /// </summary>
    private IWatchlistHost mainFormInstance;

    private System.ComponentModel.IContainer components;

    private Button button1;

    private Label label1;

    private Label label2;

    private Button btnBrowse;

    private TextBox txFolerPath;

    private Label lblFolderPath;

    private Button btnValidate;

    private Button button6;

    private CheckBox chkSaveLogFileToDesktop;

    #endregion

    #region Constructors and Destructors

    public PathSetupForm2(IWatchlistHost mainFormInstance)
    {
        this.mainFormInstance = mainFormInstance;

        this.InitializeComponent();

        string changeUserText = StringTable.LookupString(130635737);

        // The string-table text is a format pattern, and the current user's name fills its
        // placeholder.
        changeUserText = string.Format(changeUserText, Environment.UserName);
        label2.Text = changeUserText;

        lblFolderPath.Text = StringTable.LookupString(130635626);

        string configuredPath = ConfigStore2.GetFolderPath();
        // A null or empty configured path falls back to the install directory.
        if (string.IsNullOrEmpty(configuredPath))
        {
            configuredPath = IntegrityChecker.GetInstallDirectory();
        }
        txFolerPath.Text = configuredPath;
    }

    #endregion

    #region Public Methods and Operators

    public override object HandleFeedCommand(EventKind eventKind, int messageType, object sender, object inputValue)
    {
        object returnValue = null;

        Logger.WriteMessage(LogLevel.Internal, StringTable.LookupString(130634955), new object[] { eventKind });

        // Only UIInternal commands are handled; any other kind returns null.
        switch (eventKind)
        {
            case EventKind.UIInternal:
                {
                    returnValue = this.OnParentInitialized(messageType, inputValue);
                    break;
                }
        }

        Logger.WriteMessage(LogLevel.Internal, StringTable.LookupString(130634987), new object[] { eventKind });

        return returnValue;
    }

    #endregion

    #region Methods

    private object OnParentInitialized(int messageType, object inputValue)
    {
        object returnValue = null;

        // Only one ActionCode is handled, and the result is always null.
        ActionCode tablecelltype = (ActionCode)messageType;

        switch (tablecelltype)
        {
            case ActionCode.couldnotfindNCDEXCodesCsv:
            {
                this.CouldNotFindNCDEXCodesCsv();
                break;
            }
        }

        return returnValue;
    }

    // Shows only the buttons the host asks for.
    private void CouldNotFindNCDEXCodesCsv()
    {
        List<ButtonFlag> Currentvisiblecontrols = null;
        // Message type 4 asks the host which buttons to show; the reply is expected as a list of
        // ButtonFlag, and a reply of any other type becomes null.
        object Controls = this.mainFormInstance.HandleFeedCommand(EventKind.UIInternal, 4, this, null);

        Currentvisiblecontrols = Controls as List<ButtonFlag>;
        // All three buttons are hidden first, so only flags in the current reply end up visible; a
        // null or empty reply leaves them all hidden.
        button1.Visible = false;
        button6.Visible = false;
        btnValidate.Visible = false;

        if (Currentvisiblecontrols == null || Currentvisiblecontrols.Count == 0)
        {
            return;
        }

        // A repeated flag does no harm, because each match only sets Visible to true again.
        foreach (ButtonFlag Cellvalue in Currentvisiblecontrols)
        {
            if (Cellvalue == ButtonFlag.SaveButton)      // button1. 
            {
                button1.Visible = true;
            }

            if (Cellvalue == ButtonFlag.BrowseButton)       // button6. 
            {
                button6.Visible = true;
            }

            if (Cellvalue == ButtonFlag.ValidateButton)      // btnValidate. 
            {
                btnValidate.Visible = true;
            }
        }
    }

    private void button1_Click(object sender, EventArgs e)
    {
        // The path and checkbox are stored before the host is told, so the host sees the current
        // values when it handles the command; the codes 0, 1 and 6 in the three handlers tell the
        // buttons apart.
        AccountProvider.SetStringC(txFolerPath.Text);
        AccountProvider.SetFlagL(chkSaveLogFileToDesktop.Checked);

        this.mainFormInstance.HandleFeedCommand(EventKind.UIInternal, 0, this, null);
    }

    private void button6_Click(object sender, EventArgs e)
    {
        AccountProvider.SetStringC(txFolerPath.Text);
        AccountProvider.SetFlagL(chkSaveLogFileToDesktop.Checked);
        this.mainFormInstance.HandleFeedCommand(EventKind.UIInternal, 1, this, null);
    }

    private void btnValidate_Click(object sender, EventArgs e)
    {
        AccountProvider.SetStringC(txFolerPath.Text);
        AccountProvider.SetFlagL(chkSaveLogFileToDesktop.Checked);
        this.mainFormInstance.HandleFeedCommand(EventKind.UIInternal, 6, this, null);
    }

    // Browse Button to choose the configuration folder.
    private void btnBrowse_Click(object sender, EventArgs e)
    {
        // The dialog starts at the desktop.
        FolderBrowserDialog fbd = new FolderBrowserDialog();
        fbd.RootFolder = Environment.SpecialFolder.Desktop;
        fbd.Description = StringTable.LookupString(130635523);
        DialogResult result = fbd.ShowDialog();

        if (result == DialogResult.OK)
        {
            string folderPath = fbd.SelectedPath;

            if (!string.IsNullOrEmpty(folderPath))
            {
                // The chosen folder is accepted only if it holds the file named by this
                // string-table entry; otherwise a message is shown and the box keeps its old path.
                string configFilePath = Path.Combine(folderPath, StringTable.LookupString(130635567));
                if (File.Exists(configFilePath))
                {
                    this.txFolerPath.Text = folderPath;
                }
                else
                {
                    MessageBox.Show(StringTable.LookupString(130656472));
                }
            }
        }
    }

    private void Feedsetting_OnClick(object sender, EventArgs e)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// The checkbox starts checked, and button6 and btnValidate start hidden, while button1 stays
    /// visible until CouldNotFindNCDEXCodesCsv runs.
    /// </summary>
    private void InitializeComponent()
    {
        this.button1 = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.btnBrowse = new System.Windows.Forms.Button();
        this.txFolerPath = new System.Windows.Forms.TextBox();
        this.lblFolderPath = new System.Windows.Forms.Label();
        this.btnValidate = new System.Windows.Forms.Button();
        this.button6 = new System.Windows.Forms.Button();
        this.chkSaveLogFileToDesktop = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();

        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(328, 6);
        this.button1.Name = StringTable.LookupString(130636541);
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 3;
        this.button1.Text = StringTable.LookupString(130636515);
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);

        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.Location = new System.Drawing.Point(110, 4);
        this.label1.Name = StringTable.LookupString(130622425);
        this.label1.Size = new System.Drawing.Size(187, 25);
        this.label1.TabIndex = 2;
        this.label1.Text = StringTable.LookupString(130656407);

        // 
        // label2
        // 
        this.label2.Location = new System.Drawing.Point(23, 117);
        this.label2.Name = StringTable.LookupString(130656398);
        this.label2.Size = new System.Drawing.Size(374, 55);
        this.label2.TabIndex = 4;
        this.label2.Text = StringTable.LookupString(130656418);

        // 
        // btnBrowse
        // 
        this.btnBrowse.Location = new System.Drawing.Point(328, 77);
        this.btnBrowse.Name = StringTable.LookupString(130656712);
        this.btnBrowse.Size = new System.Drawing.Size(75, 22);
        this.btnBrowse.TabIndex = 10;
        this.btnBrowse.Text = StringTable.LookupString(130640135);
        this.btnBrowse.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnBrowse.UseVisualStyleBackColor = true;
        this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);

        // 
        // txFolerPath
        // 
        this.txFolerPath.Location = new System.Drawing.Point(121, 79);
        this.txFolerPath.Name = StringTable.LookupString(130656740);
        this.txFolerPath.Size = new System.Drawing.Size(201, 20);
        this.txFolerPath.TabIndex = 7;

        // 
        // lblFolderPath
        // 
        this.lblFolderPath.AutoSize = true;
        this.lblFolderPath.Location = new System.Drawing.Point(23, 81);
        this.lblFolderPath.Name = StringTable.LookupString(130656670);
        this.lblFolderPath.Size = new System.Drawing.Size(100, 13);
        this.lblFolderPath.TabIndex = 6;
        this.lblFolderPath.Text = StringTable.LookupString(130656650);

        // 
        // btnValidate
        // 
        this.btnValidate.Location = new System.Drawing.Point(6, 280);
        this.btnValidate.Name = StringTable.LookupString(130637102);
        this.btnValidate.Size = new System.Drawing.Size(75, 23);
        this.btnValidate.TabIndex = 12;
        this.btnValidate.Text = StringTable.LookupString(130620473);
        this.btnValidate.UseVisualStyleBackColor = true;
        this.btnValidate.Visible = false;
        this.btnValidate.Click += new System.EventHandler(this.btnValidate_Click);

        // 
        // button6
        // 
        this.button6.Location = new System.Drawing.Point(6, 8);
        this.button6.Name = StringTable.LookupString(130637067);
        this.button6.Size = new System.Drawing.Size(75, 23);
        this.button6.TabIndex = 11;
        this.button6.Text = StringTable.LookupString(130637113);
        this.button6.UseVisualStyleBackColor = true;
        this.button6.Visible = false;
        this.button6.Click += new System.EventHandler(this.button6_Click);

        // 
        // chkSaveLogFileToDesktop
        // 
        this.chkSaveLogFileToDesktop.AutoSize = true;
        this.chkSaveLogFileToDesktop.Checked = true;
        this.chkSaveLogFileToDesktop.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chkSaveLogFileToDesktop.Location = new System.Drawing.Point(26, 56);
        this.chkSaveLogFileToDesktop.Name = StringTable.LookupString(130656685);
        this.chkSaveLogFileToDesktop.Size = new System.Drawing.Size(161, 17);
        this.chkSaveLogFileToDesktop.TabIndex = 13;
        this.chkSaveLogFileToDesktop.Text = StringTable.LookupString(130656583);
        this.chkSaveLogFileToDesktop.UseVisualStyleBackColor = true;

        // 
        // PathSetupForm2
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(255, 192, 255);
        this.Controls.Add(this.chkSaveLogFileToDesktop);
        this.Controls.Add(this.btnValidate);
        this.Controls.Add(this.button6);
        this.Controls.Add(this.btnBrowse);
        this.Controls.Add(this.txFolerPath);
        this.Controls.Add(this.lblFolderPath);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.label1);
        this.Name = StringTable.LookupString(130656615);
        this.Size = new System.Drawing.Size(410, 314);
        this.Load += new System.EventHandler(this.Feedsetting_OnClick);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
