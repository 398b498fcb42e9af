using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Setup wizard step for the charting program's database folder and its file: the step form of
/// PathSetupForm. Each navigation button stores both paths, as PathSetupForm's OK does, and then
/// sends the host 0 (next), 1 (back) or 6 (finish). The host's Show command asks it with code 4
/// which of the three buttons to show.
/// </summary>
internal sealed class SettingsForm4 : FormBase
{
    private IWatchlistHost host;
    private Label titleLabel;
    private Label folderLabel;
    private TextBox folderPath;
    private Button browseFolder;
    private Label fileLabel;
    private TextBox filePath;
    private Button browseFile;
    private Button nextButton;
    private Button backButton;
    private Button finishButton;

    internal SettingsForm4(IWatchlistHost host)
    {
        this.host = host;
        this.InitializeComponent();
        this.folderPath.Text = AppPaths.GetInstallFolder();
        this.filePath.Text = ProcessLauncher.FindInstallPath();
    }

    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        if (kind == EventKind.UIInternal && (ActionCode)code == ActionCode.Show)
        {
            this.RefreshButtons();
        }
        return null;
    }

    private void RefreshButtons()
    {
        List<ButtonFlag> flags = this.host.HandleFeedCommand(EventKind.UIInternal, 4, this, null) as List<ButtonFlag>;
        this.nextButton.Visible = false;
        this.backButton.Visible = false;
        this.finishButton.Visible = false;
        if (flags == null)
        {
            return;
        }
        foreach (ButtonFlag flag in flags)
        {
            if (flag == ButtonFlag.Next)
            {
                this.nextButton.Visible = true;
            }
            if (flag == ButtonFlag.Back)
            {
                this.backButton.Visible = true;
            }
            if (flag == ButtonFlag.Finish)
            {
                this.finishButton.Visible = true;
            }
        }
    }

    private void SavePaths()
    {
        AccountProvider.SaveTokenPairAlt(this.filePath.Text);
        AccountProvider.SaveTokenPair(this.folderPath.Text);
        AccountProvider.SetFlagK(true);
    }

    private void OnNextClick(object sender, EventArgs e)
    {
        this.SavePaths();
        this.host.HandleFeedCommand(EventKind.UIInternal, 0, this, null);
    }

    private void OnBackClick(object sender, EventArgs e)
    {
        this.SavePaths();
        this.host.HandleFeedCommand(EventKind.UIInternal, 1, this, null);
    }

    private void OnFinishClick(object sender, EventArgs e)
    {
        this.SavePaths();
        this.host.HandleFeedCommand(EventKind.UIInternal, 6, this, null);
    }

    /// <summary>
    /// As in PathSetupForm, the folder kept is the directory of the file picked.
    /// </summary>
    private void OnBrowseFolderClick(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.CheckFileExists = true;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            this.folderPath.Text = Path.GetDirectoryName(dialog.FileName);
        }
    }

    private void OnBrowseFileClick(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.CheckFileExists = true;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            this.filePath.Text = dialog.FileName;
        }
    }

    private void InitializeComponent()
    {
        this.titleLabel = new Label();
        this.folderLabel = new Label();
        this.folderPath = new TextBox();
        this.browseFolder = new Button();
        this.fileLabel = new Label();
        this.filePath = new TextBox();
        this.browseFile = new Button();
        this.nextButton = new Button();
        this.backButton = new Button();
        this.finishButton = new Button();
        this.SuspendLayout();
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 15F);
        this.titleLabel.Location = new System.Drawing.Point(109, 4);
        this.titleLabel.Text = StringTable.LookupString(130636918);
        this.folderLabel.AutoSize = true;
        this.folderLabel.Location = new System.Drawing.Point(2, 60);
        this.folderLabel.Text = StringTable.LookupString(130637630);
        this.folderPath.Location = new System.Drawing.Point(110, 58);
        this.folderPath.Size = new System.Drawing.Size(226, 20);
        this.browseFolder.Location = new System.Drawing.Point(342, 56);
        this.browseFolder.Size = new System.Drawing.Size(60, 22);
        this.browseFolder.Text = StringTable.LookupString(130640135);
        this.browseFolder.Click += new EventHandler(this.OnBrowseFolderClick);
        this.fileLabel.AutoSize = true;
        this.fileLabel.Location = new System.Drawing.Point(2, 81);
        this.fileLabel.Text = StringTable.LookupString(130637128);
        this.filePath.Location = new System.Drawing.Point(110, 79);
        this.filePath.Size = new System.Drawing.Size(226, 20);
        this.browseFile.Location = new System.Drawing.Point(342, 78);
        this.browseFile.Size = new System.Drawing.Size(60, 23);
        this.browseFile.Text = StringTable.LookupString(130640135);
        this.browseFile.Click += new EventHandler(this.OnBrowseFileClick);
        this.nextButton.Location = new System.Drawing.Point(328, 6);
        this.nextButton.Size = new System.Drawing.Size(75, 23);
        this.nextButton.Text = StringTable.LookupString(130636515);
        this.nextButton.Visible = false;
        this.nextButton.Click += new EventHandler(this.OnNextClick);
        this.backButton.Location = new System.Drawing.Point(7, 8);
        this.backButton.Size = new System.Drawing.Size(75, 23);
        this.backButton.Text = StringTable.LookupString(130637113);
        this.backButton.Visible = false;
        this.backButton.Click += new EventHandler(this.OnBackClick);
        this.finishButton.Location = new System.Drawing.Point(7, 280);
        this.finishButton.Size = new System.Drawing.Size(75, 23);
        this.finishButton.Text = StringTable.LookupString(130620473);
        this.finishButton.Visible = false;
        this.finishButton.Click += new EventHandler(this.OnFinishClick);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(255, 192, 255);
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.folderLabel);
        this.Controls.Add(this.folderPath);
        this.Controls.Add(this.browseFolder);
        this.Controls.Add(this.fileLabel);
        this.Controls.Add(this.filePath);
        this.Controls.Add(this.browseFile);
        this.Controls.Add(this.nextButton);
        this.Controls.Add(this.backButton);
        this.Controls.Add(this.finishButton);
        this.Size = new System.Drawing.Size(410, 314);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
