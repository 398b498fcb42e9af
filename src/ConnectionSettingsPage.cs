/*
 * A settings page that loads a stored proxy configuration into five input controls, tracks whether
 * the user edited any of them, and writes them back on request. The constructor fills the controls
 * from AccountProvider and then clears the changed flag. Every edit sets that flag and sends the
 * owning host a Modified notice. The host drives the rest through HandleFeedCommand: UIInternal
 * calls reach HandleAction, which validates, saves, or reports that leaving is allowed.
 */
using System;
using System.Windows.Forms;

internal sealed class ConnectionSettingsPage : FormBase
{
    private System.ComponentModel.IContainer components;
    private GroupBox loginGroupBox;
    private Label portLabel;
    private Label hostLabel;
    private GroupBox serverGroupBox;
    private Label passwordLabel;
    private Label userLabel;
    private TextBox portTextBox;
    private TextBox hostTextBox;
    private TextBox passwordTextBox;
    private TextBox userTextBox;
    private CheckBox useProxyCheckBox;
    private CheckBox showPasswordCheckBox;
    /// <summary>
    /// Owner that receives a Modified notice from OnSettingChanged on every edit.
    /// </summary>
    private IWatchlistHost host;
    /// <summary>
    /// Set by every edit handler; while it stays false, SaveSettings writes nothing and reports
    /// success.
    /// </summary>
    private bool changed;

    internal ConnectionSettingsPage(IWatchlistHost owner)
    {
        this.host = owner;
        this.InitializeComponent();
        this.LoadSettings();
        // LoadSettings assigns Text and Checked, which raises OnSettingChanged and sets the flag.
        // Resetting it here stops a freshly opened page from counting as edited, although the host
        // has already received the Modified notices raised during loading.
        this.changed = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.loginGroupBox = new GroupBox();
        this.portTextBox = new TextBox();
        this.hostTextBox = new TextBox();
        this.portLabel = new Label();
        this.hostLabel = new Label();
        this.serverGroupBox = new GroupBox();
        this.showPasswordCheckBox = new CheckBox();
        this.passwordTextBox = new TextBox();
        this.passwordLabel = new Label();
        this.userTextBox = new TextBox();
        this.userLabel = new Label();
        this.useProxyCheckBox = new CheckBox();
        this.loginGroupBox.SuspendLayout();
        this.serverGroupBox.SuspendLayout();
        this.SuspendLayout();
        this.loginGroupBox.Controls.Add(this.portTextBox);
        this.loginGroupBox.Controls.Add(this.hostTextBox);
        this.loginGroupBox.Controls.Add(this.portLabel);
        this.loginGroupBox.Controls.Add(this.hostLabel);
        this.loginGroupBox.Location = new System.Drawing.Point(13, 0x27);
        this.loginGroupBox.Name = "mLoginGroupbox";
        this.loginGroupBox.Size = new System.Drawing.Size(0x13f, 70);
        this.loginGroupBox.TabIndex = 0;
        this.loginGroupBox.TabStop = false;
        this.loginGroupBox.Text = "Login with Orbweaver login details";
        this.portTextBox.Location = new System.Drawing.Point(0x71, 0x2b);
        this.portTextBox.Name = "mSharePasswordTextbox";
        this.portTextBox.Size = new System.Drawing.Size(0x7f, 0x14);
        this.portTextBox.TabIndex = 1;
        this.portTextBox.TextChanged += new EventHandler(this.OnSettingChanged);
        this.hostTextBox.Location = new System.Drawing.Point(0x71, 0x12);
        this.hostTextBox.Name = "mShareNameTextbox";
        this.hostTextBox.Size = new System.Drawing.Size(0x7f, 0x14);
        this.hostTextBox.TabIndex = 0;
        this.hostTextBox.TextChanged += new EventHandler(this.OnSettingChanged);
        this.portLabel.AutoSize = true;
        this.portLabel.Location = new System.Drawing.Point(0x12, 0x2c);
        this.portLabel.Name = "mSharePasswordLabel";
        this.portLabel.Size = new System.Drawing.Size(0x37, 13);
        this.portLabel.TabIndex = 0;
        this.portLabel.Text = "Password";
        this.hostLabel.AutoSize = true;
        this.hostLabel.Location = new System.Drawing.Point(0x12, 0x14);
        this.hostLabel.Name = "mShareNameLabel";
        this.hostLabel.Size = new System.Drawing.Size(0x4a, 13);
        this.hostLabel.TabIndex = 0;
        this.hostLabel.Text = "Forum Name";
        this.serverGroupBox.Controls.Add(this.showPasswordCheckBox);
        this.serverGroupBox.Controls.Add(this.passwordTextBox);
        this.serverGroupBox.Controls.Add(this.passwordLabel);
        this.serverGroupBox.Controls.Add(this.userTextBox);
        this.serverGroupBox.Controls.Add(this.userLabel);
        this.serverGroupBox.Location = new System.Drawing.Point(13, 0x73);
        this.serverGroupBox.Name = "mServerGroupbox";
        this.serverGroupBox.Size = new System.Drawing.Size(0x13f, 0x4b);
        this.serverGroupBox.TabIndex = 1;
        this.serverGroupBox.TabStop = false;
        this.serverGroupBox.Text = "Download MapFiles From Server";
        this.showPasswordCheckBox.AutoSize = true;
        this.showPasswordCheckBox.Location = new System.Drawing.Point(250, 0x2e);
        this.showPasswordCheckBox.Name = "mTogglePasswordVisibility";
        this.showPasswordCheckBox.Size = new System.Drawing.Size(0x35, 0x11);
        this.showPasswordCheckBox.TabIndex = 3;
        this.showPasswordCheckBox.Text = "Show";
        this.showPasswordCheckBox.UseVisualStyleBackColor = true;
        this.showPasswordCheckBox.CheckedChanged += new EventHandler(this.OnShowPasswordChanged);
        this.passwordTextBox.Location = new System.Drawing.Point(0x71, 0x2d);
        this.passwordTextBox.Name = "mProxyPasswordTextbox";
        this.passwordTextBox.PasswordChar = '*';
        this.passwordTextBox.Size = new System.Drawing.Size(0x7f, 0x14);
        this.passwordTextBox.TabIndex = 1;
        this.passwordTextBox.TextChanged += new EventHandler(this.OnSettingChanged);
        this.passwordLabel.AutoSize = true;
        this.passwordLabel.Location = new System.Drawing.Point(0x12, 0x30);
        this.passwordLabel.Name = "mProxyPasswordLabel";
        this.passwordLabel.Size = new System.Drawing.Size(0x35, 13);
        this.passwordLabel.TabIndex = 1;
        this.passwordLabel.Text = "Password";
        this.userTextBox.Location = new System.Drawing.Point(0x71, 0x14);
        this.userTextBox.Name = "mProxyUsernameTextbox";
        this.userTextBox.Size = new System.Drawing.Size(0x7f, 0x14);
        this.userTextBox.TabIndex = 0;
        this.userTextBox.TextChanged += new EventHandler(this.OnSettingChanged);
        this.userLabel.AutoSize = true;
        this.userLabel.Location = new System.Drawing.Point(0x12, 0x18);
        this.userLabel.Name = "mProxyUsernameLabel";
        this.userLabel.Size = new System.Drawing.Size(0x3c, 13);
        this.userLabel.TabIndex = 1;
        this.userLabel.Text = "Username";
        this.useProxyCheckBox.AutoSize = true;
        this.useProxyCheckBox.Location = new System.Drawing.Point(15, 10);
        this.useProxyCheckBox.Name = "mUseSystemProxy";
        this.useProxyCheckBox.RightToLeft = RightToLeft.No;
        this.useProxyCheckBox.Size = new System.Drawing.Size(0x9c, 0x11);
        this.useProxyCheckBox.TabIndex = 2;
        this.useProxyCheckBox.Text = "Use system proxy settings";
        this.useProxyCheckBox.UseVisualStyleBackColor = true;
        this.useProxyCheckBox.CheckedChanged += new EventHandler(this.OnSettingChanged);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.useProxyCheckBox);
        this.Controls.Add(this.serverGroupBox);
        this.Controls.Add(this.loginGroupBox);
        this.Name = "mCredentialControl";
        this.Size = new System.Drawing.Size(0x1b4, 0x10b);
        this.loginGroupBox.ResumeLayout(false);
        this.loginGroupBox.PerformLayout();
        this.serverGroupBox.ResumeLayout(false);
        this.serverGroupBox.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Only UIInternal events are acted on; any other kind returns null. The kind is logged at
    /// debug level before and after handling.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        object obj2 = null;
        Logger.WriteMessage(LogLevel.Debug, "UIQuery arg_Type != UIQueryType.Query", new object[] { kind });
        if (kind == EventKind.UIInternal)
        {
            obj2 = this.HandleAction(code, data);
        }
        Logger.WriteMessage(LogLevel.Debug, "UIQuery Returtn Value arg_Type != UIQueryType.Query", new object[] { kind });
        return obj2;
    }

    private object HandleAction(int code, object data)
    {
        object obj2 = null;
        // The integer code is cast to ActionKind. Codes with no case below return null.
        ActionKind action = (ActionKind) code;
        switch (action)
        {
            case ActionKind.Commit:
                obj2 = this.SaveSettings();
                break;

            // The page sets no condition for leaving, so this case returns true.
            case ActionKind.CanLeave:
                obj2 = true;
                break;

            // Commit and Apply both save. The result is true unless the save threw.
            case ActionKind.Apply:
                obj2 = this.SaveSettings();
                break;

            case ActionKind.Validate:
                obj2 = this.ValidateSettings();
                break;
        }
        return obj2;
    }

    private void LoadSettings()
    {
        // Reads the stored configuration once and copies each value into its control; SaveSettings
        // builds a ProxySettings from the same five values in the same order.
        ProxySettings settings = AccountProvider.LoadProxyConfig();
        this.useProxyCheckBox.Checked = settings.IsEnabled();
        this.hostTextBox.Text = settings.ProxyHost();
        this.portTextBox.Text = settings.ProxyPort();
        this.userTextBox.Text = settings.ProxyUser();
        this.passwordTextBox.Text = settings.ProxyPassword();
    }

    /// <summary>
    /// With the checkbox cleared, nothing is checked and the result is true. Otherwise each empty
    /// field adds a line to one message, and a filled port field must also parse as an int.
    /// Example: empty host and port "8o" give two lines, one message box, and false.
    /// </summary>
    private bool ValidateSettings()
    {
        var valid = true;
        if (!this.useProxyCheckBox.Checked)
        {
            valid = true;
        }
        else
        {
            var hostText = this.hostTextBox.Text;
            var portText = this.portTextBox.Text;
            var userText = this.userTextBox.Text;
            var passwordText = this.passwordTextBox.Text;
            string errors = string.Empty;
            if (string.IsNullOrEmpty(hostText))
            {
                // The first message is assigned without a line break, and later ones are prefixed
                // with one. When the host is filled but another field is empty, the text therefore
                // begins with a line break.
                errors = "Forum Username not entered";
            }
            if (string.IsNullOrEmpty(portText))
            {
                errors = errors + string.Format("{0}Forum Password not entered", Environment.NewLine);
            }
            else
            {
                int port;
                if (!int.TryParse(portText, out port))
                {
                    errors = errors + string.Format("{0}Forum Password not an integer", Environment.NewLine);
                }
            }
            if (string.IsNullOrEmpty(userText))
            {
                errors = errors + string.Format("{0}Proxy Username not entered", Environment.NewLine);
            }
            if (string.IsNullOrEmpty(passwordText))
            {
                errors = errors + string.Format("{0}Proxy Password not entered", Environment.NewLine);
            }
            if (errors.Length > 0)
            {
                valid = false;
                MessageBox.Show(this, errors, "Incorrect Login Settings", MessageBoxButtons.OK);
            }
        }
        return valid;
    }

    /// <summary>
    /// Skips writing when nothing has changed. Otherwise it hands AccountProvider a ProxySettings
    /// built from the current control values. An exception is shown in a message box, logged at
    /// error level, and turns the result false.
    /// </summary>
    private bool SaveSettings()
    {
        var saved = true;
        if (this.changed)
        {
            try
            {
                var settings = new ProxySettings(this.useProxyCheckBox.Checked, this.hostTextBox.Text, this.portTextBox.Text, this.userTextBox.Text, this.passwordTextBox.Text);
                AccountProvider.SaveProxyConfig(settings);
            }
            catch (Exception exception)
            {
                string msg =
                    string.Format(
                        "Credential settings error\n\n Dialog will have to close, clean up and run program again as an administrator.\r\nSending login settings to service returned Error - {0}\r\nStacktrace - {1}",
                        exception.Message, exception.StackTrace);
                MessageBox.Show(msg, "Credential Settings Error");
                Logger.WriteMessage(LogLevel.Error, msg, new object[0]);
                saved = false;
            }
        }
        return saved;
    }

    private void OnSettingChanged(object sender, EventArgs e)
    {
        this.changed = true;
        // The host text box is passed as data, whichever control raised the event.
        this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, this.hostTextBox);
    }

    private void OnShowPasswordChanged(object sender, EventArgs e)
    {
        if (this.showPasswordCheckBox.Checked)
        {
            // A PasswordChar of '\0' shows the text in plain form; '*' masks it again.
            this.passwordTextBox.PasswordChar = '\0';
        }
        else
        {
            this.passwordTextBox.PasswordChar = '*';
        }
    }
}
