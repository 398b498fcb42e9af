using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

///<summary><br />   Page that lets the user select and save a directory <br />
///<br/></summary>
internal sealed class FolderPickerControl : FormBase
{
	//Container for UI components
	private System.ComponentModel.IContainer components;

	//The Destination directory GroupBox
	private System.Windows.Forms.GroupBox directoryGroupBox;

	//The Destination directory Browse button
	private System.Windows.Forms.Button browseButton;

	//Directory selection text box
	private System.Windows.Forms.TextBox directoryTextBox;

	//Directory selection label
	private System.Windows.Forms.Label directoryLabel;

	//Parent page hosting the layout UI
	private IWatchlistHost parentPage;

	//Indicates if the directory text box has been modified
	private bool directoryChanged;
	///<summary><br />       Creates the directory selection page              <br />
	///<br/></summary>
	///<param name="parentPage"> Parent page hosting the layout UI </param>
	internal FolderPickerControl(IWatchlistHost parentPage)
	{
		// Assigned before the controls are built, because setting the text box's initial value can
		// raise TextChanged, whose handler calls parentPage.
		this.parentPage = parentPage;

		this.CreateUserInterface();
		this.InitializeDirectory();
		// Cleared after InitializeDirectory so the loaded value, which the TextChanged handler may
		// mark as changed, is not written back on the first save.
		directoryChanged = false;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
			this.components.Dispose();

		base.Dispose(disposing);
	}
	#region Create User Interface
	///<summary><br />       Create Directory UI.          <br />
	///<br/></summary>
	private void CreateUserInterface()
	{
		this.directoryGroupBox = new GroupBox();
		this.directoryLabel = new Label();
		this.directoryTextBox = new TextBox();
		this.browseButton = new Button();
		// Layout stays suspended while children are positioned, so it runs once at the end.
		this.directoryGroupBox.SuspendLayout();

		this.SuspendLayout();

		// directoryGroupBox
		this.directoryGroupBox.Controls.Add(this.browseButton);
		this.directoryGroupBox.Controls.Add(this.directoryTextBox);
		this.directoryGroupBox.Controls.Add(this.directoryLabel);
		this.directoryGroupBox.Location = new Point(6, 8);
		this.directoryGroupBox.Name = StringTable.LookupString(130615294);
		this.directoryGroupBox.Size = new Size(384, 48);
		this.directoryGroupBox.TabIndex = 0;
		this.directoryGroupBox.TabStop = false;
		this.directoryGroupBox.Text = StringTable.LookupString(130622047);

		// directoryLabel
		this.directoryLabel.AutoSize = true;
		this.directoryLabel.Location = new Point(14, 19);
		this.directoryLabel.Name = StringTable.LookupString(130622425);
		this.directoryLabel.Size = new Size(36, 13);
		this.directoryLabel.TabIndex = 0;
		this.directoryLabel.Text = StringTable.LookupString(130626949);

		// directoryTextBox
		this.directoryTextBox.Location = new Point(63, 16);
		this.directoryTextBox.Name = StringTable.LookupString(130553975);
		this.directoryTextBox.Size = new Size(265, 20);
		this.directoryTextBox.TabIndex = 1;
		this.directoryTextBox.TextChanged += new System.EventHandler(DirectoryTextBox_TextChanged);

		// browseButton
		this.browseButton.Location = new Point(330, 14);
		this.browseButton.Name = StringTable.LookupString(130640151);
		this.browseButton.Size = new Size(50, 23);
		this.browseButton.TabIndex = 2;
		this.browseButton.Text = StringTable.LookupString(130553959);
		this.browseButton.UseVisualStyleBackColor = true;
		this.browseButton.Click += new System.EventHandler(BrowseButton_Click);

		// FolderPickerControl
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.directoryGroupBox);
		this.Name = StringTable.LookupString(130553962);
		this.Size = new Size(406, 266);
		this.directoryGroupBox.ResumeLayout(false);
		// ResumeLayout(false) does not lay out the group box's children, so layout is requested
		// explicitly before the page's own layout resumes.
		this.directoryGroupBox.PerformLayout();

		this.ResumeLayout(false);
	}

	#endregion
	#region Interface implementation
	///<summary><br />          Ui interface implementation method.         <br />
	///Return Value: Object<br/></summary>
	///<param name="intfName"> Ui interface name  </param>
	///<param name="intMessage"> Input int message </param>
	///<param name="input"> Object Input </param>
	///<param name="state"> Object State </param>
	public override object HandleFeedCommand(EventKind intfName, int intMessage, object input, object state)
	{
		// Only UIInternal events are dispatched; any other kind is logged and returns null. The
		// state argument, not input, is passed on as ProcessMessage's input.
		object result = null;

		const LogLevel enterLevel = LogLevel.Debug;

		string enterMessage = StringTable.LookupString(130553857);

		object[] enterArgs = new object[1];
		enterArgs[0] = intfName;
		Logger.WriteMessage(enterLevel, enterMessage, enterArgs);
		switch (intfName)
		{
			case EventKind.UIInternal:
				result = this.ProcessMessage(intMessage, state);
				break;
		}
		const LogLevel exitLevel = LogLevel.Debug;

		string exitMessage = StringTable.LookupString(130553899);

		object[] exitArgs = new object[1];
		exitArgs[0] = intfName;
		Logger.WriteMessage(exitLevel, exitMessage, exitArgs);
		return result;
	}

	///<summary>
	///This function is an task controller, which handle various function according to message type.
	///Return Value: Object<br/>
	///</summary>
	///<param name="message"> Input Message </param>
	///<param name="input"> Object Input </param>
	private object ProcessMessage(int message, object input)
	{
		// Save and ApplyChanges both persist the folder; Cancel returns true without restoring the
		// text box; unrecognized codes return null.
		object result = null;

		switch ((ActionKind)message)
		{
			case ActionKind.Save:
				result = this.SaveSettings();
				break;
			case ActionKind.Cancel:
				result = true;
				break;
			case ActionKind.ApplyChanges:
				result = this.SaveSettings();
				break;
			case ActionKind.Validate:
				result = this.ValidateInput();
				break;
		}
		return result;
	}

	#endregion
	///<summary>
	///Initialize the Directory settings page 
	///<br/></summary>
	private void InitializeDirectory()
	{
		this.directoryTextBox.Text = AccountProvider.GetStringF();
	}

	///<summary><br />        Validate input parameters.        <br />
	///<br/></summary>
	private bool ValidateInput()
	{
		bool valid = true;
		string error = string.Empty;

		if (error.Length > 0)
		{
			valid = false;
			MessageBox.Show(this, error, StringTable.LookupString(130554364), MessageBoxButtons.OK);
		}
		return valid;
	}

	#region UI private
	/// <summary>
	/// Save Directory Settings
	/// <br/>
	/// </summary>
	/// <returns>Always true</returns>
	private bool SaveSettings()
	{
		// Writes only when the text changed since construction or the last save, so repeated Save
		// and ApplyChanges calls store the value once.
		if (this.directoryChanged)
		{
			AccountProvider.SetStringF(this.directoryTextBox.Text);
			this.directoryChanged = false;
		}
		return true;
	}
	//Called if the directory text box is changed
	private void DirectoryTextBox_TextChanged(object sender, System.EventArgs e)
	{
		// Runs on every edit, including typed characters and Browse results, notifying the parent
		// with message 3, this page as input and the text box as state.
		this.directoryChanged = true;
		this.parentPage.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}
	//Event handler called when the destination Browse button is clicked
	private void BrowseButton_Click(object sender, System.EventArgs e)
	{
		FolderBrowserDialog dialog = new FolderBrowserDialog();
		dialog.RootFolder = System.Environment.SpecialFolder.Desktop;
		dialog.Description = StringTable.LookupString(130554265);
		dialog.ShowNewFolderButton = true;

		// Cancel leaves the text box untouched; any other result copies the path, which raises
		// TextChanged and marks the folder for saving when it differs from the current text.
		if (dialog.ShowDialog() == DialogResult.Cancel)
			return;

		this.directoryTextBox.Text = dialog.SelectedPath;
	}
	#endregion
}

//Class that contains the setup page user interface with install, upgrade and uninstall options.
internal sealed class SetupForm : FormBase
{
	//Container for UI controls
	private System.ComponentModel.IContainer components;

	//Install Button
	private System.Windows.Forms.Button installButton;

	//Label for title
	private System.Windows.Forms.Label titleLabel;

	//Label for Version details
	private System.Windows.Forms.Label versionLabel;

	//Browse button for directory selection
	private System.Windows.Forms.Button browseButton;

	//Text box for the selected install directory
	private System.Windows.Forms.TextBox directoryTextBox;

	//Label for directory text box
	private System.Windows.Forms.Label directoryLabel;

	//Uninstall Button
	private System.Windows.Forms.Button uninstallButton;

	//Upgrade button
	private System.Windows.Forms.Button upgradeButton;

	//The Settings Writable check box
	private System.Windows.Forms.CheckBox writableCheckBox;

	//Interface to send messages to the parent dialog
	private IWatchlistHost parentPage;
	// <summary>
	// The constructor, sets the initial UI state on the page
	// </summary>
	// <param name="parentPage">The settings UI dialog</param>
	public SetupForm(IWatchlistHost parentPage)
	{
		this.parentPage = parentPage;

		this.CreateUserInterface();

		string settingsKey = StringTable.LookupString(130634261);

		string settingsDirectory = DataFolder.GetSettingsDirectory();

		// The settings directory is created up front so the path shown in the text box exists.
		if (!System.IO.Directory.Exists(settingsDirectory))
			System.IO.Directory.CreateDirectory(settingsDirectory);

		string overrideDirectory = null;
		// The override is read before the key is written below, so it reflects the state on entry.
		DataFolder.GetSettingsOverride(out overrideDirectory);

		DataFolder.SetSetting(settingsKey, settingsDirectory);

		// The key is left holding settingsDirectory only when an override was found; otherwise it
		// is written and then removed.
		if (string.IsNullOrEmpty(overrideDirectory))
			DataFolder.RemoveSetting(settingsKey);

		this.writableCheckBox.Checked = true;
		// The text box shows the default settings directory even when an override exists.
		this.directoryTextBox.Text = settingsDirectory;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();

		base.Dispose(disposing);
	}
	#region Create User Interface
	//Creates User Interface
	private void CreateUserInterface()
	{
		this.installButton = new Button();
		this.titleLabel = new Label();
		this.versionLabel = new Label();
		this.browseButton = new Button();
		this.directoryTextBox = new TextBox();
		this.directoryLabel = new Label();
		this.uninstallButton = new Button();
		this.upgradeButton = new Button();
		this.writableCheckBox = new CheckBox();

		this.SuspendLayout();

		// install button
		this.installButton.Location = new Point(328, 6);
		this.installButton.Name = StringTable.LookupString(130636541);
		this.installButton.Size = new Size(75, 23);
		this.installButton.TabIndex = 3;
		this.installButton.Text = StringTable.LookupString(130636515);
		this.installButton.UseVisualStyleBackColor = true;
		this.installButton.Click += new EventHandler(this.InstallButton_Click);

		// titleLabel
		this.titleLabel.AutoSize = true;
		this.titleLabel.Font = new Font(StringTable.LookupString(130625288), 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		this.titleLabel.Location = new Point(116, 4);
		this.titleLabel.Name = StringTable.LookupString(130622425);
		this.titleLabel.Size = new Size(162, 25);
		this.titleLabel.TabIndex = 2;
		this.titleLabel.Text = StringTable.LookupString(130634265);

		// versionLabel
		this.versionLabel.Location = new Point(23, 117);
		this.versionLabel.Name = StringTable.LookupString(130615258);
		this.versionLabel.Size = new Size(374, 129);
		this.versionLabel.TabIndex = 4;
		this.versionLabel.Text = StringTable.LookupString(130634289);

		// browseButton
		this.browseButton.Location = new Point(269, 77);
		this.browseButton.Name = StringTable.LookupString(130634682);
		this.browseButton.Size = new Size(134, 22);
		this.browseButton.TabIndex = 10;
		this.browseButton.Text = StringTable.LookupString(130634588);
		this.browseButton.TextAlign = ContentAlignment.TopCenter;
		this.browseButton.UseVisualStyleBackColor = true;
		this.browseButton.Click += new EventHandler(this.BrowseButton_Click);

		// directoryTextBox
		this.directoryTextBox.Location = new Point(121, 79);
		this.directoryTextBox.Name = StringTable.LookupString(130634611);
		this.directoryTextBox.Size = new Size(142, 20);
		this.directoryTextBox.TabIndex = 7;

		// directoryLabel
		this.directoryLabel.AutoSize = true;
		this.directoryLabel.Location = new Point(23, 81);
		this.directoryLabel.Name = StringTable.LookupString(130615198);
		this.directoryLabel.Size = new Size(84, 13);
		this.directoryLabel.TabIndex = 6;
		this.directoryLabel.Text = StringTable.LookupString(130634602);

		// uninstallButton
		this.uninstallButton.Location = new Point(6, 280);
		this.uninstallButton.Name = StringTable.LookupString(130637102);
		this.uninstallButton.Size = new Size(75, 23);
		this.uninstallButton.TabIndex = 12;
		this.uninstallButton.Text = StringTable.LookupString(130620473);
		this.uninstallButton.UseVisualStyleBackColor = true;
		// Upgrade and uninstall start hidden; UpdateInstallStatus decides which of the three
		// buttons show.
		this.uninstallButton.Visible = false;
		this.uninstallButton.Click += new EventHandler(this.UninstallButton_Click);

		// upgradeButton
		this.upgradeButton.Location = new Point(6, 8);
		this.upgradeButton.Name = StringTable.LookupString(130637067);
		this.upgradeButton.Size = new Size(75, 23);
		this.upgradeButton.TabIndex = 11;
		this.upgradeButton.Text = StringTable.LookupString(130637113);
		this.upgradeButton.UseVisualStyleBackColor = true;
		this.upgradeButton.Visible = false;
		this.upgradeButton.Click += new EventHandler(this.UpgradeButton_Click);

		// writableCheckBox
		this.writableCheckBox.AutoSize = true;
		this.writableCheckBox.Checked = true;
		this.writableCheckBox.CheckState = CheckState.Checked;
		this.writableCheckBox.Location = new Point(26, 56);
		this.writableCheckBox.Name = StringTable.LookupString(130634502);
		this.writableCheckBox.Size = new Size(111, 17);
		this.writableCheckBox.TabIndex = 13;
		this.writableCheckBox.Text = StringTable.LookupString(130634555);
		this.writableCheckBox.UseVisualStyleBackColor = true;

		// SetupForm
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;

		this.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
		this.Controls.Add(this.writableCheckBox);
		this.Controls.Add(this.uninstallButton);
		this.Controls.Add(this.upgradeButton);
		this.Controls.Add(this.browseButton);
		this.Controls.Add(this.directoryTextBox);
		this.Controls.Add(this.directoryLabel);
		this.Controls.Add(this.versionLabel);
		this.Controls.Add(this.installButton);
		this.Controls.Add(this.titleLabel);
		this.Name = StringTable.LookupString(130634962);
		this.Size = new Size(410, 314);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion
	#region Interface implementation
	// <summary>
	// Implementation of the interface referenced by the Form to talk to the this UI
	// </summary>
	// <param name="intfName">Name of the ui called</param>
	// <param name="intMessage">Message type of the call</param>
	// <param name="input">Any input parameter object</param>
	// <param name="state">Any client object</param>
	public override object HandleFeedCommand(EventKind intfName, int intMessage, object input, object state)
	{
		// Only UIInternal events reach ProcessMessage, which is handed the state argument; the
		// result is always null.
		object result = null;

		const LogLevel enterLevel = LogLevel.Debug;

		string enterMessage = StringTable.LookupString(130634955);

		object[] enterArgs = new object[1];
		enterArgs[0] = intfName;
		Logger.WriteMessage(enterLevel, enterMessage, enterArgs);
		switch (intfName)
		{
			case EventKind.UIInternal:
				result = ProcessMessage(intMessage, state);
				break;
		}
		const LogLevel exitLevel = LogLevel.Debug;

		string exitMessage = StringTable.LookupString(130634987);

		object[] exitArgs = new object[1];
		exitArgs[0] = intfName;
		Logger.WriteMessage(exitLevel, exitMessage, exitArgs);
		return result;
	}
	// <summary>
	// This function is an task controller, which handle various function according to message type.
	// </summary>
	// <param name="message">message</param>
	// <param name="input">state</param>
	// <returns>Nothing</returns>
	private object ProcessMessage(int message, object input)
	{
		object result = null;

		// Only ShowInstallerOptions is handled; every code returns null.
		switch ((ActionCode)message)
		{
			case ActionCode.ShowInstallerOptions:
				this.UpdateInstallStatus();
				break;
		}
		return result;
	}
	// <summary>
	// Set the install status, Settings UI reacting to the changes in installation status.
	// </summary>
	private void UpdateInstallStatus()
	{
		List<ButtonFlag> statuses = null;
		// Message 4 asks the parent for the current statuses; any reply that is not a
		// List<ButtonFlag> is treated as none.
		object response = this.parentPage.HandleFeedCommand(EventKind.UIInternal, 4, this, null);
		statuses = response as List<ButtonFlag>;

		// All three are hidden first so a button from an earlier status does not stay visible; a
		// null or empty list leaves them all hidden.
		this.installButton.Visible = false;
		this.upgradeButton.Visible = false;
		this.uninstallButton.Visible = false;

		if (statuses == null || statuses.Count == 0)
			return;

		// Each flag turns on its button; repeated flags are harmless and unrecognized ones are
		// ignored.
		foreach (ButtonFlag status in statuses)
		{
			if (status == ButtonFlag.Install)
				this.installButton.Visible = true;

			if (status == ButtonFlag.UpgradeAvailable)
				this.upgradeButton.Visible = true;

			if (status == ButtonFlag.Uninstall)
				this.uninstallButton.Visible = true;
		}
	}
	#endregion
	// <summary>
	// This method gets triggered by the "Install" button on this UI
	// </summary>
	// <param name="sender">Object that triggered the click event</param>
	// <param name="e">Event Arguments</param>
	private void InstallButton_Click(object sender, EventArgs e)
	{
		// The check box and folder are stored before the parent is notified with message 0, so the
		// parent sees the current choices.
		AccountProvider.SetFlagS(this.writableCheckBox.Checked);
		AccountProvider.SetStringJ(this.directoryTextBox.Text);

		this.parentPage.HandleFeedCommand(EventKind.UIInternal, 0, this, null);
	}

	// <summary>
	// This method gets triggered by the "Upgrade" button on this UI
	// </summary>
	// <param name="sender">Object that triggered the click event</param>
	// <param name="e">Event Arguments</param>
	private void UpgradeButton_Click(object sender, EventArgs e)
	{
		// Same order as install: choices are stored first, then message 1 is sent.
		AccountProvider.SetFlagS(this.writableCheckBox.Checked);
		AccountProvider.SetStringJ(this.directoryTextBox.Text);

		this.parentPage.HandleFeedCommand(EventKind.UIInternal, 1, this, null);
	}
	// <summary>
	// This method gets triggered by the "Uninstall" button on this UI
	// </summary>
	// <param name="sender">Object that triggered the click event</param>
	// <param name="e">Event Arguments</param>
	private void UninstallButton_Click(object sender, EventArgs e)
	{
		// Choices are stored before message 6 is sent, as for install and upgrade.
		AccountProvider.SetFlagS(this.writableCheckBox.Checked);
		AccountProvider.SetStringJ(this.directoryTextBox.Text);

		this.parentPage.HandleFeedCommand(EventKind.UIInternal, 6, this, null);
	}
	// <summary>
	// Called when the "Browse" button is click, brings up the folder select dialog
	// </summary>
	// <param name="sender">Object that triggered the click event</param>
	// <param name="e">Event Arguments</param>
	private void BrowseButton_Click(object sender, EventArgs e)
	{
		bool cancelled = false;

		string selectedDirectory = DataFolder.SelectFolder(out cancelled);

		// A cancelled selection keeps the current directory.
		if (!cancelled)
			this.directoryTextBox.Text = selectedDirectory;
	}
}
