/*
 * A fixed-size settings dialog that puts seven pages, each wrapped in a PageHost, on tabs and
 * tracks whether anything has changed. Pages report edits back through HandleFeedCommand as a
 * UIInternal SettingsModified command, which sets the dirty flag and enables OK and Apply.
 * Applying first validates every page and saves only if all of them pass, then clears the flag and
 * notifies the main form of a configuration change. Cancel asks for confirmation only when there
 * are unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class SetupWizardForm2 : Form, IWatchlistHost
{
	/// <summary>
	/// Kept in the same order as the tabs; ApplyChanges walks this list rather than
	/// tabControl.TabPages.
	/// </summary>
	private List<PageHost> pages = new List<PageHost>();
	/// <summary>
	/// Set by MarkDirty and cleared only after a successful save in ApplyChanges.
	/// </summary>
	private bool isDirty;
	private IContainer components;
	private Panel contentPanel;
	private Panel buttonPanel;
	private Button applyButton;
	private Button cancelButton;
	private Button okButton;
	private TabControl tabControl;
	/// <summary>
	/// InitializeComponent must run before CreatePages because CreatePages adds to tabControl,
	/// which it creates.
	/// </summary>
	public SetupWizardForm2(int x, int y)
	{
		this.InitializeComponent();
		this.CreatePages();
		this.isDirty = false;
		base.Location = new Point(x, y);
		if (AccountProvider.GetFlagE())
		{
			base.TopLevel = true;
			base.TopMost = true;
		}
	}
	/// <summary>
	/// Any event kind other than UIInternal is ignored and yields null.
	/// </summary>
	public object HandleFeedCommand(EventKind kind, int action, object sender, object data)
	{
		object result = null;
		if (kind == EventKind.UIInternal)
		{
			result = this.HandleUiCommand(kind, action, sender, data);
		}
		return result;
	}
	/// <summary>
	/// Asynchronous counterpart of HandleFeedCommand, handed off to EventRouter with this form as
	/// the target.
	/// </summary>
	public DispatchAsyncResult StartDataJob(AsyncCallback callback, object state, EventKind kind, int action, object sender, object data)
	{
		return EventRouter.BeginCall(this, callback, state, kind, action, sender, data);
	}
	private object HandleUiCommand(EventKind kind, int action, object sender, object data)
	{
		// Only SettingsModified is acted on; every other action returns null.
		ActionKind actionKind = (ActionKind)action;
		object result = null;
		if (actionKind == ActionKind.SettingsModified)
		{
			result = this.MarkDirty(sender, data);
		}
		return result;
	}
	private void CreatePages()
	{
		OptionsForm optionsForm = new OptionsForm(this);
		PageHost optionsPage = new PageHost(StringTable.LookupString(130572633), optionsForm);
		this.tabControl.TabPages.Add(optionsPage);
		this.pages.Add(optionsPage);
		ConnectionSettingsPage connectionSettingsPage = new ConnectionSettingsPage(this);
		PageHost connectionPage = new PageHost(StringTable.LookupString(130625612), connectionSettingsPage);
		this.tabControl.TabPages.Add(connectionPage);
		this.pages.Add(connectionPage);
		CredentialsForm credentialsForm = new CredentialsForm(this);
		PageHost credentialsPage = new PageHost(StringTable.LookupString(130572768), credentialsForm);
		this.tabControl.TabPages.Add(credentialsPage);
		this.pages.Add(credentialsPage);
		OptionsPanel optionsPanel = new OptionsPanel(this);
		PageHost optionsPanelPage = new PageHost(StringTable.LookupString(130625963), optionsPanel);
		this.tabControl.TabPages.Add(optionsPanelPage);
		this.pages.Add(optionsPanelPage);
		NameStore.GetCurrentName();
		WatchlistEditor watchlistEditor = new WatchlistEditor(this);
		PageHost watchlistPage = new PageHost(StringTable.LookupString(130626359), watchlistEditor);
		this.tabControl.TabPages.Add(watchlistPage);
		this.pages.Add(watchlistPage);
		SettingsPanel targetPickerForm = new SettingsPanel(this);
		PageHost targetPage = new PageHost(StringTable.LookupString(130657470), targetPickerForm);
		this.tabControl.TabPages.Add(targetPage);
		this.pages.Add(targetPage);
		ReportPanel pathSetupPanel = new ReportPanel(this);
		PageHost pathPage = new PageHost(StringTable.LookupString(130657534), pathSetupPanel);
		this.tabControl.TabPages.Add(pathPage);
		this.pages.Add(pathPage);
	}
	/// <summary>
	/// Returns a boxed true so callers that cast the reply to bool get a success value.
	/// </summary>
	private object MarkDirty(object sender, object data)
	{
		object result = null;
		this.isDirty = true;
		this.okButton.Enabled = true;
		this.applyButton.Enabled = true;
		result = true;
		return result;
	}
	/// <summary>
	/// The dialog stays open when validation fails, because DialogResult is set only on success.
	/// </summary>
	private void OnOkClick(object sender, EventArgs e)
	{
		bool flag = this.ApplyChanges();
		if (flag)
		{
			base.DialogResult = DialogResult.OK;
		}
	}
	private void OnCancelClick(object sender, EventArgs e)
	{
		if (this.isDirty)
		{
			// Answering No leaves DialogResult unset, so the dialog stays open with its changes
			// intact.
			if (MessageBox.Show(StringTable.LookupString(130669446), StringTable.LookupString(130663925), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				base.DialogResult = DialogResult.Cancel;
				return;
			}
		}
		else
		{
			base.DialogResult = DialogResult.Cancel;
		}
	}
	private void OnApplyClick(object sender, EventArgs e)
	{
		this.ApplyChanges();
	}
	/// <summary>
	/// Returns true when nothing is dirty, so OK on an unchanged dialog closes it without touching
	/// the pages.
	/// </summary>
	private bool ApplyChanges()
	{
		bool flag = true;
		if (this.isDirty)
		{
			foreach (PageHost page in this.pages)
			{
				// Each page must answer Validate with a boxed bool, since a null or non-bool reply
				// makes this cast throw. The first false stops the loop before any page is saved.
				flag = (bool)page.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Validate, this, null);
				if (!flag)
				{
					return flag;
				}
			}
			foreach (PageHost page2 in this.pages)
			{
				page2.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Save, this, null);
			}
			this.isDirty = false;
			// Sent only when something was actually saved; -1 carries no specific action.
			EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
		}
		return flag;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		this.contentPanel = new Panel();
		this.tabControl = new TabControl();
		this.buttonPanel = new Panel();
		this.applyButton = new Button();
		this.cancelButton = new Button();
		this.okButton = new Button();
		this.contentPanel.SuspendLayout();
		this.buttonPanel.SuspendLayout();
		base.SuspendLayout();
		this.contentPanel.Controls.Add(this.tabControl);
		this.contentPanel.Dock = DockStyle.Fill;
		this.contentPanel.Location = new Point(0, 0);
		this.contentPanel.Name = StringTable.LookupString(130625387);
		this.contentPanel.Size = new Size(428, 287);
		this.contentPanel.TabIndex = 0;
		this.tabControl.Dock = DockStyle.Fill;
		this.tabControl.Location = new Point(0, 0);
		this.tabControl.Name = StringTable.LookupString(130567134);
		this.tabControl.SelectedIndex = 0;
		this.tabControl.Size = new Size(428, 287);
		this.tabControl.TabIndex = 0;
		this.buttonPanel.Controls.Add(this.applyButton);
		this.buttonPanel.Controls.Add(this.cancelButton);
		this.buttonPanel.Controls.Add(this.okButton);
		this.buttonPanel.Dock = DockStyle.Bottom;
		this.buttonPanel.Location = new Point(0, 258);
		this.buttonPanel.Name = StringTable.LookupString(130621804);
		this.buttonPanel.Size = new Size(428, 29);
		this.buttonPanel.TabIndex = 1;
		this.applyButton.Location = new Point(250, 3);
		this.applyButton.Name = StringTable.LookupString(130669186);
		this.applyButton.Size = new Size(75, 23);
		this.applyButton.TabIndex = 0;
		this.applyButton.Text = StringTable.LookupString(130669235);
		this.applyButton.UseVisualStyleBackColor = true;
		this.applyButton.Click += this.OnApplyClick;
		this.cancelButton.Location = new Point(169, 3);
		this.cancelButton.Name = StringTable.LookupString(130619462);
		this.cancelButton.Size = new Size(75, 23);
		this.cancelButton.TabIndex = 0;
		this.cancelButton.Text = StringTable.LookupString(130619510);
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += this.OnCancelClick;
		this.okButton.Location = new Point(88, 3);
		this.okButton.Name = StringTable.LookupString(130614797);
		this.okButton.Size = new Size(75, 23);
		this.okButton.TabIndex = 0;
		this.okButton.Text = StringTable.LookupString(130614833);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += this.OnOkClick;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(428, 287);
		base.Controls.Add(this.buttonPanel);
		base.Controls.Add(this.contentPanel);
		base.FormBorderStyle = FormBorderStyle.FixedSingle;
		base.Name = StringTable.LookupString(130622140);
		this.Text = StringTable.LookupString(130622140);
		this.contentPanel.ResumeLayout(false);
		this.buttonPanel.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}
