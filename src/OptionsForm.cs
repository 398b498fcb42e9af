/*
 * A settings page that loads the refresh interval, a set of account flags, a mode choice and a
 * startup registry entry into controls. It also marks itself dirty when any of them change. The
 * host drives it through HandleFeedCommand with UIInternal actions to validate, save or ask
 * whether it may close. Each change is reported back to the host as a Modified action. isLoaded
 * holds back change handling until LoadSettings has filled every control, and the constructor
 * clears isDirty after loading.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

internal sealed class OptionsForm : FormBase
{
	private IContainer components;

	private Label intervalLabel;

	private ComboBox intervalComboBox;

	private CheckBox flagDCheckBox;

	private CheckBox flagGCheckBox;

	private CheckBox startupCheckBox;

	private CheckBox flagECheckBox;

	private GroupBox modeGroupBox;

	private RadioButton secondModeRadioButton;

	private RadioButton firstModeRadioButton;

	private CheckBox flagPCheckBox;

	private CheckBox flagHCheckBox;

	private CheckBox flagSCheckBox;

	private IWatchlistHost host;

	private bool isDirty;

	private bool isLoaded;

	internal OptionsForm(IWatchlistHost owner)
	{
		host = owner;
		InitializeComponent();
		LoadSettings();
		isDirty = false;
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
	/// Builds the layout. All names and captions come from the string table, and the interval list
	/// has twelve entries. flagSCheckBox is hidden but still loaded and saved. Every control's
	/// change event, and a click on the page itself, ends in OnSettingChanged.
	/// </summary>
	private void InitializeComponent()
	{
		intervalLabel = new Label();
		intervalComboBox = new ComboBox();
		flagDCheckBox = new CheckBox();
		flagGCheckBox = new CheckBox();
		startupCheckBox = new CheckBox();
		flagECheckBox = new CheckBox();
		modeGroupBox = new GroupBox();
		secondModeRadioButton = new RadioButton();
		firstModeRadioButton = new RadioButton();
		flagPCheckBox = new CheckBox();
		flagHCheckBox = new CheckBox();
		flagSCheckBox = new CheckBox();
		modeGroupBox.SuspendLayout();
		SuspendLayout();
		intervalLabel.AutoSize = true;
		intervalLabel.Location = new System.Drawing.Point(11, 10);
		intervalLabel.Name = StringTable.LookupString(130622425);
		intervalLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
		intervalLabel.Size = new System.Drawing.Size(110, 13);
		intervalLabel.TabIndex = 0;
		intervalLabel.Text = StringTable.LookupString(130576080);
		intervalComboBox.FormattingEnabled = true;
		ComboBox.ObjectCollection intervalItems = intervalComboBox.Items;
		object[] items = new object[12]
		{
			StringTable.LookupString(130622028),
			StringTable.LookupString(130668851),
			StringTable.LookupString(130622068),
			StringTable.LookupString(130622343),
			StringTable.LookupString(130622076),
			StringTable.LookupString(130622367),
			StringTable.LookupString(130668859),
			StringTable.LookupString(130668834),
			StringTable.LookupString(130622060),
			StringTable.LookupString(130621975),
			StringTable.LookupString(130621982),
			StringTable.LookupString(130621960)
		};
		intervalItems.AddRange(items);
		intervalComboBox.Location = new System.Drawing.Point(139, 7);
		intervalComboBox.Name = StringTable.LookupString(130576119);
		intervalComboBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
		intervalComboBox.Size = new System.Drawing.Size(61, 21);
		intervalComboBox.TabIndex = 1;
		intervalComboBox.SelectedIndexChanged += OnSettingChanged;
		flagDCheckBox.Location = new System.Drawing.Point(11, 52);
		flagDCheckBox.Name = StringTable.LookupString(130576104);
		flagDCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		flagDCheckBox.Size = new System.Drawing.Size(141, 18);
		flagDCheckBox.TabIndex = 6;
		flagDCheckBox.Text = StringTable.LookupString(130576000);
		flagDCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		flagDCheckBox.UseVisualStyleBackColor = true;
		flagDCheckBox.CheckedChanged += OnFlagDChanged;
		flagGCheckBox.Location = new System.Drawing.Point(11, 71);
		flagGCheckBox.Name = StringTable.LookupString(130576057);
		flagGCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		flagGCheckBox.Size = new System.Drawing.Size(141, 18);
		flagGCheckBox.TabIndex = 7;
		flagGCheckBox.Text = StringTable.LookupString(130575958);
		flagGCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		flagGCheckBox.UseVisualStyleBackColor = true;
		flagGCheckBox.CheckedChanged += OnFlagGChanged;
		startupCheckBox.Location = new System.Drawing.Point(11, 33);
		startupCheckBox.Name = StringTable.LookupString(130575938);
		startupCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		startupCheckBox.Size = new System.Drawing.Size(141, 18);
		startupCheckBox.TabIndex = 8;
		startupCheckBox.Text = StringTable.LookupString(130575973);
		startupCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		startupCheckBox.UseVisualStyleBackColor = true;
		startupCheckBox.CheckedChanged += OnSettingChanged;
		flagECheckBox.Location = new System.Drawing.Point(11, 90);
		flagECheckBox.Name = StringTable.LookupString(130575891);
		flagECheckBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		flagECheckBox.Size = new System.Drawing.Size(141, 18);
		flagECheckBox.TabIndex = 7;
		flagECheckBox.Text = StringTable.LookupString(130548377);
		flagECheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		flagECheckBox.UseVisualStyleBackColor = true;
		flagECheckBox.CheckedChanged += OnSettingChanged;
		modeGroupBox.Controls.Add(secondModeRadioButton);
		modeGroupBox.Controls.Add(firstModeRadioButton);
		modeGroupBox.Location = new System.Drawing.Point(14, 149);
		modeGroupBox.Name = StringTable.LookupString(130615294);
		modeGroupBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
		modeGroupBox.Size = new System.Drawing.Size(376, 54);
		modeGroupBox.TabIndex = 9;
		modeGroupBox.TabStop = false;
		modeGroupBox.Text = StringTable.LookupString(130668591);
		secondModeRadioButton.AutoSize = true;
		secondModeRadioButton.Location = new System.Drawing.Point(125, 20);
		secondModeRadioButton.Name = StringTable.LookupString(130575886);
		secondModeRadioButton.Size = new System.Drawing.Size(56, 17);
		secondModeRadioButton.TabIndex = 0;
		secondModeRadioButton.TabStop = true;
		secondModeRadioButton.Text = StringTable.LookupString(130626359);
		secondModeRadioButton.UseVisualStyleBackColor = true;
		secondModeRadioButton.CheckedChanged += OnSettingChanged;
		firstModeRadioButton.AutoSize = true;
		firstModeRadioButton.Location = new System.Drawing.Point(18, 20);
		firstModeRadioButton.Name = StringTable.LookupString(130575929);
		firstModeRadioButton.Size = new System.Drawing.Size(59, 17);
		firstModeRadioButton.TabIndex = 0;
		firstModeRadioButton.TabStop = true;
		firstModeRadioButton.Text = StringTable.LookupString(130626405);
		firstModeRadioButton.UseVisualStyleBackColor = true;
		firstModeRadioButton.CheckedChanged += OnSettingChanged;
		flagPCheckBox.Location = new System.Drawing.Point(11, 109);
		flagPCheckBox.Name = StringTable.LookupString(130575915);
		flagPCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		flagPCheckBox.Size = new System.Drawing.Size(141, 18);
		flagPCheckBox.TabIndex = 7;
		flagPCheckBox.Text = StringTable.LookupString(130576327);
		flagPCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		flagPCheckBox.UseVisualStyleBackColor = true;
		flagPCheckBox.CheckedChanged += OnSettingChanged;
		flagHCheckBox.Location = new System.Drawing.Point(11, 127);
		flagHCheckBox.Name = StringTable.LookupString(130576382);
		flagHCheckBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		flagHCheckBox.Size = new System.Drawing.Size(141, 18);
		flagHCheckBox.TabIndex = 10;
		flagHCheckBox.Text = StringTable.LookupString(130576274);
		flagHCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		flagHCheckBox.UseVisualStyleBackColor = true;
		flagHCheckBox.CheckedChanged += OnSettingChanged;
		flagSCheckBox.AutoSize = true;
		flagSCheckBox.Location = new System.Drawing.Point(203, 34);
		flagSCheckBox.Name = StringTable.LookupString(130576267);
		flagSCheckBox.Size = new System.Drawing.Size(113, 17);
		flagSCheckBox.TabIndex = 11;
		flagSCheckBox.Text = StringTable.LookupString(130576302);
		flagSCheckBox.UseVisualStyleBackColor = true;
		flagSCheckBox.Visible = false;
		flagSCheckBox.CheckedChanged += OnSettingChanged;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.Controls.Add(flagSCheckBox);
		base.Controls.Add(flagHCheckBox);
		base.Controls.Add(modeGroupBox);
		base.Controls.Add(startupCheckBox);
		base.Controls.Add(flagPCheckBox);
		base.Controls.Add(flagECheckBox);
		base.Controls.Add(flagGCheckBox);
		base.Controls.Add(flagDCheckBox);
		base.Controls.Add(intervalComboBox);
		base.Controls.Add(intervalLabel);
		base.Name = StringTable.LookupString(130575674);
		base.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		base.Size = new System.Drawing.Size(406, 266);
		base.Click += OnSettingChanged;
		modeGroupBox.ResumeLayout(false);
		modeGroupBox.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}

	/// <summary>
	/// Only UIInternal events are dispatched; other kinds are logged on entry and exit and return
	/// null.
	/// </summary>
	public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
	{
		object result = null;
		object[] startArgs = new object[1];
		startArgs[0] = kind;
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130576198), startArgs);
		EventKind current = kind;
		if (current == EventKind.UIInternal)
		{
			result = HandleAction(action, data);
		}
		object[] endArgs = new object[1];
		endArgs[0] = kind;
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130576235), endArgs);
		return result;
	}

	private object HandleAction(int action, object data)
	{
		object result = null;
		ActionKind kind = (ActionKind)action;
		ActionKind current = kind;
		// Save and Apply both write settings and return true, and CanClose always returns true.
		// Any other action, Modified included, returns null.
		switch (current)
		{
		case ActionKind.Save:
			result = SaveSettings();
			break;
		case ActionKind.CanClose:
			result = true;
			break;
		case ActionKind.Apply:
			result = SaveSettings();
			break;
		case ActionKind.Validate:
			result = ValidateSettings();
			break;
		}
		return result;
	}

	private void LoadSettings()
	{
		int interval = FeedSettings.GetTimeoutInterval();
		string intervalText = interval.ToString();
		int index;
		string itemText;
		// Selects the list entry whose text matches the stored number. If none matches, nothing is
		// selected and validation will report it.
		for (index = 0; index < intervalComboBox.Items.Count; index++)
		{
			itemText = intervalComboBox.Items[index].ToString();
			if (string.Compare(intervalText, itemText, ignoreCase: true) == 0)
			{
				intervalComboBox.SelectedIndex = index;
				break;
			}
		}
		// The value list is loaded before any flag getter runs.
		AccountProvider.LoadValueList();
		startupCheckBox.Checked = IsStartupEnabled();
		flagDCheckBox.Checked = AccountProvider.GetFlagD();
		flagGCheckBox.Checked = AccountProvider.GetFlagG();
		flagECheckBox.Checked = AccountProvider.GetFlagE();
		flagPCheckBox.Checked = AccountProvider.GetFlagP();
		flagHCheckBox.Checked = AccountProvider.GetFlagH();
		flagSCheckBox.Checked = AccountProvider.GetFlagS();
		string mode = AccountProvider.GetStringSettingA();
		// Only the stored text matching the second mode's caption key selects the second mode. Any
		// other value, empty included, selects the first.
		if (string.Compare(StringTable.LookupString(130626359), mode, ignoreCase: true) == 0)
		{
			secondModeRadioButton.Checked = true;
		}
		else
		{
			firstModeRadioButton.Checked = true;
		}
		isLoaded = true;
	}

	private bool ValidateSettings()
	{
		bool valid = true;
		string message = string.Empty;
		if (intervalComboBox.SelectedItem == null)
		{
			message += StringTable.LookupString(130576191);
		}
		else
		{
			int minutes = 0;
			if (!int.TryParse(intervalComboBox.SelectedItem.ToString(), out minutes))
			{
				message += StringTable.LookupString(130572487);
			}
			else if (minutes == 0 || 60 % minutes != 0)
			{
				message += StringTable.LookupString(130572518);
			}
		}
		if (message.Length > 0)
		{
			valid = false;
			MessageBox.Show(this, message, StringTable.LookupString(130554364), MessageBoxButtons.OK);
		}
		return valid;
	}

	private bool SaveSettings()
	{
		// Writes nothing unless a change was seen. int.Parse throws when no interval is selected,
		// so validation must have passed first.
		if (isDirty)
		{
			int interval = 0;
			interval = int.Parse(intervalComboBox.SelectedItem.ToString());
			FeedSettings.SaveRefreshInterval(interval);
			// The startup entry is removed when the box is unchecked and added when it is checked.
			SetStartup(!startupCheckBox.Checked);
			AccountProvider.SetFlagD(flagDCheckBox.Checked);
			AccountProvider.SetFlagG(flagGCheckBox.Checked);
			AccountProvider.SetFlagE(flagECheckBox.Checked);
			AccountProvider.SetFlagP(flagPCheckBox.Checked);
			AccountProvider.SetFlagH(flagHCheckBox.Checked);
			AccountProvider.SetFlagS(flagSCheckBox.Checked);
			if (firstModeRadioButton.Checked)
			{
				AccountProvider.SetStringSettingA(StringTable.LookupString(130626405));
			}
			else
			{
				AccountProvider.SetStringSettingA(StringTable.LookupString(130626359));
			}
			isDirty = false;
		}
		return true;
	}

	private void OnSettingChanged(object sender, EventArgs e)
	{
		if (isLoaded)
		{
			isDirty = true;
			host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
		}
	}

	private void OnFlagDChanged(object sender, EventArgs e)
	{
		// Keeps the rule that G requires D: clearing D clears G. That fires OnFlagGChanged with G
		// unchecked, which leaves D alone, so the handlers do not loop.
		if (!flagDCheckBox.Checked)
		{
			flagGCheckBox.Checked = false;
		}
		OnSettingChanged(sender, e);
	}

	private void OnFlagGChanged(object sender, EventArgs e)
	{
		if (flagGCheckBox.Checked)
		{
			flagDCheckBox.Checked = true;
		}
		OnSettingChanged(sender, e);
	}

	/// <summary>
	/// Looks for the named value case-insensitively under a current-user subkey. When disabling, it
	/// deletes the value if present. When enabling, it writes the quoted assembly path only if the
	/// value is absent, so an existing value is left as is.
	/// </summary>
	private void SetStartup(bool disable)
	{
		bool found = false;
		string command = null;
		command = Assembly.GetExecutingAssembly().GetName().CodeBase;
		command = StringTable.LookupString(130624654) + command + StringTable.LookupString(130624654);
		RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
		RegistryKey runKey = currentUser.OpenSubKey(StringTable.LookupString(130572429), RegistryKeyPermissionCheck.ReadWriteSubTree);
		string[] valueNames = runKey.GetValueNames();
		foreach (string valueName in valueNames)
		{
			if (string.Compare(valueName, StringTable.LookupString(130661889), ignoreCase: true) == 0)
			{
				found = true;
				break;
			}
			runKey.GetValue(valueName);
		}
		if (disable)
		{
			if (found)
			{
				runKey.DeleteValue(StringTable.LookupString(130661889));
			}
			return;
		}
		if (!found)
		{
			try
			{
				runKey.SetValue(StringTable.LookupString(130661889), command, RegistryValueKind.String);
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130572377), ex);
			}
		}
	}

	private bool IsStartupEnabled()
	{
		bool found = false;
		RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
		RegistryKey runKey = currentUser.OpenSubKey(StringTable.LookupString(130572429), RegistryKeyPermissionCheck.ReadWriteSubTree);
		string[] valueNames = runKey.GetValueNames();
		foreach (string valueName in valueNames)
		{
			if (string.Compare(valueName, StringTable.LookupString(130661889), ignoreCase: true) == 0)
			{
				found = true;
				break;
			}
			runKey.GetValue(valueName);
		}
		return found;
	}
}
