/*
 * Wizard page that collects a folder path, prefilled from ConfigStore2 or, for one product id,
 * from a fixed table string. The host drives it through HandleFeedCommand, and on a refresh
 * request the page asks the host which navigation buttons to show. Each navigation click first
 * stores the text box value through AccountProvider.SetStringE and then sends the host a command
 * number: 0 for next, 1 for previous, 6 for finish.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

internal sealed class PathSetupPanel : FormBase {

    private IWatchlistHost host;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button nextButton;
    private System.Windows.Forms.Label titleLabel;
    private System.Windows.Forms.Label descriptionLabel;
    private System.Windows.Forms.Button browseButton;
    private System.Windows.Forms.TextBox pathTextBox;
    private System.Windows.Forms.Label pathLabel;
    private System.Windows.Forms.Button finishButton;
    private System.Windows.Forms.Button previousButton;
    public PathSetupPanel(IWatchlistHost p) {
        host = p;
        InitializeComponent();

        string tempPath = ConfigStore2.GetFolderPath();
        if (ClientTag.ProductId == 84)
            tempPath = StringTable.LookupString(130635423);

        pathTextBox.Text      = tempPath;
    }

    public override object HandleFeedCommand(EventKind action, int moduleid, object control, object data) {
        object retValue = null;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130635455), new object[] { action });

        if (action == EventKind.UIInternal) {
            retValue = UIInternalProcess(moduleid, data);
        }

        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130635332), new object[] { action });
        return retValue;
    }

    private object UIInternalProcess(int moduleid, object data) {
        object retValue = null;
        ActionCode moduleId = (ActionCode)moduleid;
        // Any other command value is ignored, and the result is null in every case.
        if (moduleId == ActionCode.RefreshButtons) {
            this.RefreshButtons();
        }
        return retValue;
    }

    private void RefreshButtons()
    {
        // Command 4 asks the host for the allowed buttons; the reply is cast with as, so a reply
        // that is not a list becomes null.
        List<ButtonFlag> flags = host.HandleFeedCommand(EventKind.UIInternal, 4, this, null) as List<ButtonFlag>;
        // All three buttons are hidden first, so a null or empty list leaves none visible, and
        // each flag in the list only turns its own button on.
        nextButton.Visible = false;
        previousButton.Visible = false;
        finishButton.Visible = false;
        if (flags == null || flags.Count == 0)
            return;

        foreach (ButtonFlag flag in flags)
        {
            if (flag == ButtonFlag.Next)
                nextButton.Visible = true;
            if (flag == ButtonFlag.Previous)
                previousButton.Visible = true;
            if (flag == ButtonFlag.Finish)
                finishButton.Visible = true;
        }
    }

    private void nextButtonClick(object sender, EventArgs e)
    {
        // The path is stored before notifying the host, so it is already in place when the host
        // acts on command 0.
        AccountProvider.SetStringE(pathTextBox.Text);
        host.HandleFeedCommand(EventKind.UIInternal, 0, this, null);
    }

    private void previousButtonClick(object sender, EventArgs e)
    {
        AccountProvider.SetStringE(pathTextBox.Text);
        host.HandleFeedCommand(EventKind.UIInternal, 1, this, null);
    }

    private void finishButtonClick(object sender, EventArgs e)
    {
        AccountProvider.SetStringE(pathTextBox.Text);
        host.HandleFeedCommand(EventKind.UIInternal, 6, this, null);
    }

    private void browseButtonClick(object sender, EventArgs e)
    {
        FolderBrowserDialog fbd = new FolderBrowserDialog();
        fbd.RootFolder = Environment.SpecialFolder.MyComputer;
        // Cancelling the folder browser leaves the typed path unchanged.
        if (fbd.ShowDialog() == DialogResult.Cancel)
            return;

        pathTextBox.Text = fbd.SelectedPath;
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Event Handlers

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PathSetupPanel));
        this.nextButton = new System.Windows.Forms.Button();
        this.titleLabel = new System.Windows.Forms.Label();
        this.descriptionLabel = new System.Windows.Forms.Label();
        this.browseButton = new System.Windows.Forms.Button();
        this.pathTextBox = new System.Windows.Forms.TextBox();
        this.pathLabel = new System.Windows.Forms.Label();
        this.finishButton = new System.Windows.Forms.Button();
        this.previousButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // nextButton
        // 
        this.nextButton.Location = new System.Drawing.Point(328, 6);
        this.nextButton.Name = StringTable.LookupString(130636541);
        this.nextButton.Size = new System.Drawing.Size(75, 23);
        this.nextButton.TabIndex = 3;
        this.nextButton.Text = StringTable.LookupString(130636515);
        this.nextButton.UseVisualStyleBackColor = true;
        this.nextButton.Click += new System.EventHandler(this.nextButtonClick);
        // 
        // titleLabel
        // 
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.titleLabel.Location = new System.Drawing.Point(98, 4);
        this.titleLabel.Name = StringTable.LookupString(130622425);
        this.titleLabel.Size = new System.Drawing.Size(191, 25);
        this.titleLabel.TabIndex = 2;
        this.titleLabel.Text = StringTable.LookupString(130635372);
        // 
        // descriptionLabel
        // 
        this.descriptionLabel.Location = new System.Drawing.Point(23, 109);
        this.descriptionLabel.Name = StringTable.LookupString(130615258);
        this.descriptionLabel.Size = new System.Drawing.Size(374, 161);
        this.descriptionLabel.TabIndex = 4;
        this.descriptionLabel.Text = resources.GetString(StringTable.LookupString(130633907));
        // 
        // browseButton
        // 
        this.browseButton.Location = new System.Drawing.Point(343, 69);
        this.browseButton.Name = StringTable.LookupString(130637242);
        this.browseButton.Size = new System.Drawing.Size(60, 22);
        this.browseButton.TabIndex = 10;
        this.browseButton.Text = StringTable.LookupString(130640135);
        this.browseButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.browseButton.UseVisualStyleBackColor = true;
        this.browseButton.Click += new System.EventHandler(this.browseButtonClick);
        // 
        // pathTextBox
        // 
        this.pathTextBox.Location = new System.Drawing.Point(103, 71);
        this.pathTextBox.Name = StringTable.LookupString(130635271);
        this.pathTextBox.Size = new System.Drawing.Size(234, 20);
        this.pathTextBox.TabIndex = 7;
        // 
        // pathLabel
        // 
        this.pathLabel.AutoSize = true;
        this.pathLabel.Location = new System.Drawing.Point(23, 73);
        this.pathLabel.Name = StringTable.LookupString(130615198);
        this.pathLabel.Size = new System.Drawing.Size(73, 13);
        this.pathLabel.TabIndex = 6;
        this.pathLabel.Text = StringTable.LookupString(130635313);
        // 
        // finishButton
        // 
        this.finishButton.Location = new System.Drawing.Point(7, 280);
        this.finishButton.Name = StringTable.LookupString(130637102);
        this.finishButton.Size = new System.Drawing.Size(75, 23);
        this.finishButton.TabIndex = 12;
        this.finishButton.Text = StringTable.LookupString(130620473);
        this.finishButton.UseVisualStyleBackColor = true;
        this.finishButton.Visible = false;
        this.finishButton.Click += new System.EventHandler(this.finishButtonClick);
        // 
        // previousButton
        // 
        this.previousButton.Location = new System.Drawing.Point(7, 8);
        this.previousButton.Name = StringTable.LookupString(130637067);
        this.previousButton.Size = new System.Drawing.Size(75, 23);
        this.previousButton.TabIndex = 11;
        this.previousButton.Text = StringTable.LookupString(130637113);
        this.previousButton.UseVisualStyleBackColor = true;
        this.previousButton.Visible = false;
        this.previousButton.Click += new System.EventHandler(this.previousButtonClick);
        // 
        // PathSetupPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
        this.Controls.Add(this.finishButton);
        this.Controls.Add(this.previousButton);
        this.Controls.Add(this.browseButton);
        this.Controls.Add(this.pathTextBox);
        this.Controls.Add(this.pathLabel);
        this.Controls.Add(this.descriptionLabel);
        this.Controls.Add(this.nextButton);
        this.Controls.Add(this.titleLabel);
        this.Name = StringTable.LookupString(130635298);
        this.Size = new System.Drawing.Size(410, 314);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
}
