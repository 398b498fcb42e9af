/*
 * Shows and edits two user-name and password pairs: one read from AccountProvider's primary entry
 * and one from its secondary entry. The host drives the form through HandleFeedCommand. Validate
 * checks that all four boxes hold text. Apply or Close write both pairs back only when something
 * has changed since loading or the last save. Any edit sets isDirty and forwards a Modified
 * command to the host. Each check box turns masking on or off for the password in its own group.
 */
using System;

internal sealed class CredentialsForm : FormBase
{
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.GroupBox groupPrimary = null;
	private System.Windows.Forms.TextBox textPassword = null;
	private System.Windows.Forms.TextBox textUserName = null;
	private System.Windows.Forms.Label labelPassword = null;
	private System.Windows.Forms.Label labelUserName = null;
	private System.Windows.Forms.GroupBox groupModified = null;
	private System.Windows.Forms.TextBox textModifiedPassword = null;
	private System.Windows.Forms.TextBox textModifiedUserName = null;
	private System.Windows.Forms.Label labelModifiedPassword = null;
	private System.Windows.Forms.Label labelModifiedUserName = null;
	private System.Windows.Forms.CheckBox checkShowPassword = null;
	private System.Windows.Forms.CheckBox checkShowModifiedPassword = null;
	private IWatchlistHost host = null;
	/// <summary>
	/// Set by every TextChanged on the four boxes and cleared after a save, so SaveValues writes
	/// nothing when no box was edited.
	/// </summary>
	private bool isDirty;
	internal CredentialsForm(IWatchlistHost watchlistHost)
	{
		// host is assigned before InitializeComponent and LoadValues because setting the loaded
		// text can fire OnTextChanged, which calls host.
		host = watchlistHost;
		InitializeComponent();
		LoadValues();
		// LoadValues may have set isDirty through OnTextChanged; resetting it here means an
		// untouched form is not saved on Close.
		isDirty = false;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		this.groupPrimary = new System.Windows.Forms.GroupBox();
		this.textPassword = new System.Windows.Forms.TextBox();
		this.textUserName = new System.Windows.Forms.TextBox();
		this.labelPassword = new System.Windows.Forms.Label();
		this.labelUserName = new System.Windows.Forms.Label();
		this.groupModified = new System.Windows.Forms.GroupBox();
		this.textModifiedPassword = new System.Windows.Forms.TextBox();
		this.textModifiedUserName = new System.Windows.Forms.TextBox();
		this.labelModifiedPassword = new System.Windows.Forms.Label();
		this.labelModifiedUserName = new System.Windows.Forms.Label();
		this.checkShowPassword = new System.Windows.Forms.CheckBox();
		this.checkShowModifiedPassword = new System.Windows.Forms.CheckBox();
		this.groupPrimary.SuspendLayout();
		this.groupModified.SuspendLayout();
		this.SuspendLayout();
		this.groupPrimary.Controls.Add(this.checkShowPassword);
		this.groupPrimary.Controls.Add(this.textPassword);
		this.groupPrimary.Controls.Add(this.textUserName);
		this.groupPrimary.Controls.Add(this.labelPassword);
		this.groupPrimary.Controls.Add(this.labelUserName);
		this.groupPrimary.Location = new System.Drawing.Point(16, 19);
		this.groupPrimary.Name = StringTable.LookupString(130615294);
		this.groupPrimary.Size = new System.Drawing.Size(317, 72);
		this.groupPrimary.TabIndex = 0;
		this.groupPrimary.TabStop = false;
		this.groupPrimary.Text = StringTable.LookupString(130567795);
		this.textPassword.Location = new System.Drawing.Point(87, 39);
		this.textPassword.Name = StringTable.LookupString(130567789);
		this.textPassword.PasswordChar = '*';
		this.textPassword.Size = new System.Drawing.Size(148, 20);
		this.textPassword.TabIndex = 1;
		this.textPassword.TextChanged += new System.EventHandler(OnTextChanged);
		this.textUserName.Location = new System.Drawing.Point(87, 16);
		this.textUserName.Name = StringTable.LookupString(130567681);
		this.textUserName.Size = new System.Drawing.Size(148, 20);
		this.textUserName.TabIndex = 0;
		this.textUserName.TextChanged += new System.EventHandler(OnTextChanged);
		this.labelPassword.AutoSize = true;
		this.labelPassword.Location = new System.Drawing.Point(16, 42);
		this.labelPassword.Name = StringTable.LookupString(130615258);
		this.labelPassword.Size = new System.Drawing.Size(53, 13);
		this.labelPassword.TabIndex = 0;
		this.labelPassword.Text = StringTable.LookupString(130636375);
		this.labelUserName.AutoSize = true;
		this.labelUserName.Location = new System.Drawing.Point(16, 19);
		this.labelUserName.Name = StringTable.LookupString(130622425);
		this.labelUserName.Size = new System.Drawing.Size(33, 13);
		this.labelUserName.TabIndex = 0;
		this.labelUserName.Text = StringTable.LookupString(130625681);
		this.groupModified.Controls.Add(this.checkShowModifiedPassword);
		this.groupModified.Controls.Add(this.textModifiedPassword);
		this.groupModified.Controls.Add(this.textModifiedUserName);
		this.groupModified.Controls.Add(this.labelModifiedPassword);
		this.groupModified.Controls.Add(this.labelModifiedUserName);
		this.groupModified.Location = new System.Drawing.Point(16, 95);
		this.groupModified.Name = StringTable.LookupString(130615095);
		this.groupModified.Size = new System.Drawing.Size(317, 72);
		this.groupModified.TabIndex = 1;
		this.groupModified.TabStop = false;
		this.groupModified.Text = StringTable.LookupString(130567737);
		this.textModifiedPassword.Location = new System.Drawing.Point(87, 39);
		this.textModifiedPassword.Name = StringTable.LookupString(130567722);
		this.textModifiedPassword.PasswordChar = '*';
		this.textModifiedPassword.Size = new System.Drawing.Size(148, 20);
		this.textModifiedPassword.TabIndex = 1;
		this.textModifiedPassword.TextChanged += new System.EventHandler(OnTextChanged);
		this.textModifiedUserName.Location = new System.Drawing.Point(87, 16);
		this.textModifiedUserName.Name = StringTable.LookupString(130568137);
		this.textModifiedUserName.Size = new System.Drawing.Size(148, 20);
		this.textModifiedUserName.TabIndex = 0;
		this.textModifiedUserName.TextChanged += new System.EventHandler(OnTextChanged);
		this.labelModifiedPassword.AutoSize = true;
		this.labelModifiedPassword.Location = new System.Drawing.Point(16, 42);
		this.labelModifiedPassword.Name = StringTable.LookupString(130615198);
		this.labelModifiedPassword.Size = new System.Drawing.Size(53, 13);
		this.labelModifiedPassword.TabIndex = 0;
		this.labelModifiedPassword.Text = StringTable.LookupString(130636375);
		this.labelModifiedUserName.AutoSize = true;
		this.labelModifiedUserName.Location = new System.Drawing.Point(16, 19);
		this.labelModifiedUserName.Name = StringTable.LookupString(130640515);
		this.labelModifiedUserName.Size = new System.Drawing.Size(33, 13);
		this.labelModifiedUserName.TabIndex = 0;
		this.labelModifiedUserName.Text = StringTable.LookupString(130625681);
		this.checkShowPassword.AutoSize = true;
		this.checkShowPassword.Location = new System.Drawing.Point(248, 41);
		this.checkShowPassword.Name = StringTable.LookupString(130568160);
		this.checkShowPassword.Size = new System.Drawing.Size(53, 17);
		this.checkShowPassword.TabIndex = 2;
		this.checkShowPassword.Text = StringTable.LookupString(130566651);
		this.checkShowPassword.UseVisualStyleBackColor = true;
		this.checkShowPassword.CheckedChanged += new System.EventHandler(OnShowPasswordChanged);
		this.checkShowModifiedPassword.AutoSize = true;
		this.checkShowModifiedPassword.Location = new System.Drawing.Point(248, 41);
		this.checkShowModifiedPassword.Name = StringTable.LookupString(130568069);
		this.checkShowModifiedPassword.Size = new System.Drawing.Size(53, 17);
		this.checkShowModifiedPassword.TabIndex = 2;
		this.checkShowModifiedPassword.Text = StringTable.LookupString(130566651);
		this.checkShowModifiedPassword.UseVisualStyleBackColor = true;
		this.checkShowModifiedPassword.CheckedChanged += new System.EventHandler(OnShowModifiedPasswordChanged);
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.groupModified);
		this.Controls.Add(this.groupPrimary);
		this.Name = StringTable.LookupString(130568121);
		this.Size = new System.Drawing.Size(406, 249);
		this.groupPrimary.ResumeLayout(false);
		this.groupPrimary.PerformLayout();
		this.groupModified.ResumeLayout(false);
		this.groupModified.PerformLayout();
		this.ResumeLayout(false);
	}
	/// <summary>
	/// Only UIInternal commands are acted on; any other group gives a null result. The group is
	/// logged on entry and on exit.
	/// </summary>
	public override object HandleFeedCommand(EventKind cmdGroup, int cmdID, object cmdArgs, object commandData)
	{
		object result = null;
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130568106), new Object[]{ cmdGroup });
		switch (cmdGroup)
		{
			case EventKind.UIInternal:
				result = HandleCommand(cmdID, commandData);
				break;
		}
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130568050), new Object[]{ cmdGroup });
		return result;
	}
	/// <summary>
	/// Close and Apply both save and return true, and PromptHelp returns true. Validate returns
	/// whether all four boxes are filled. Any other action gives null.
	/// </summary>
	private object HandleCommand(int cmdID, object commandData)
	{
		object result = null;
		ActionKind action = (ActionKind) cmdID;
		switch (action)
		{
			case ActionKind.Close:
				result = SaveValues();
				break;
			case ActionKind.PromptHelp:
				result = true;
				break;
			case ActionKind.Apply:
				result = SaveValues();
				break;
			case ActionKind.Validate:
				result = ValidateInput();
				break;
		}
		return result;
	}
	private void LoadValues()
	{
		KeyValueEntry primary = AccountProvider.GetPrimaryEntry();
		KeyValueEntry modified = AccountProvider.GetSecondaryEntry();
		textModifiedUserName.Text = modified.Key;
		textModifiedPassword.Text = modified.Value;
		textUserName.Text = primary.Key;
		textPassword.Text = primary.Value;
	}
	/// <summary>
	/// Appends one message per empty box to a single string, so the user sees every missing field
	/// in one dialog. Returns false when any box is empty.
	/// </summary>
	private bool ValidateInput()
	{
		bool valid = true;
		String message = String.Empty;
		if (String.IsNullOrEmpty(textUserName.Text))
		{
			message += StringTable.LookupString(130567941);
		}
		if (String.IsNullOrEmpty(textPassword.Text))
		{
			message += StringTable.LookupString(130567975);
		}
		if (String.IsNullOrEmpty(textModifiedUserName.Text))
		{
			message += StringTable.LookupString(130564295);
		}
		if (String.IsNullOrEmpty(textModifiedPassword.Text))
		{
			message += StringTable.LookupString(130564320);
		}
		if (message.Length > 0)
		{
			valid = false;
			System.Windows.Forms.MessageBox.Show(this, message,
						StringTable.LookupString(130554364),
						System.Windows.Forms.MessageBoxButtons.OK);
		}
		return valid;
	}
	/// <summary>
	/// Always returns true, so Close or Apply is never refused here. Both entries are written
	/// together even if only one box changed.
	/// </summary>
	private bool SaveValues()
	{
		if (isDirty)
		{
			KeyValueEntry primary = new KeyValueEntry(
					textUserName.Text, textPassword.Text);
			KeyValueEntry modified = new KeyValueEntry(
						textModifiedUserName.Text,
						textModifiedPassword.Text);
			AccountProvider.SavePrimaryEntry(primary);
			AccountProvider.SaveSecondaryEntry(modified);
			isDirty = false;
		}
		return true;
	}
	private void OnTextChanged(object sender, System.EventArgs e)
	{
		isDirty = true;
		// Passes this form as the command arguments and the edited text box as the command data.
		host.HandleFeedCommand(EventKind.UIInternal,
			(int) ActionKind.Modified, this, sender);
	}
	private void OnShowPasswordChanged(object sender, System.EventArgs e)
	{
		if (checkShowPassword.Checked == true)
		{
			// A PasswordChar of '\0' shows the text as typed; unchecking restores the '*' mask.
			textPassword.PasswordChar = '\0';
			return;
		}
		textPassword.PasswordChar = '*';
	}
	private void OnShowModifiedPasswordChanged(object sender, System.EventArgs e)
	{
		if (checkShowModifiedPassword.Checked == true)
		{
			textModifiedPassword.PasswordChar = '\0';
			return;
		}
		textModifiedPassword.PasswordChar = '*';
	}
}
