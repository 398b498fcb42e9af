/*
 * Signs the user in to an account, first through LoginService.TryLogin with the stored username
 * and password. If that fails, it loads a login page in a WebBrowser that is not added to the
 * form, fills in and submits the page's form, and passes the resulting cookies to
 * LoginService.StartSession. The host's Ok and Apply commands call TrySignIn, which reports
 * success only after a sign-in has cleared _signInPending. Every edit of the fields goes through
 * OnChanged, which sets _signInPending again and tells the host the page was modified.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

internal sealed class CookieLoginForm : FormBase
{
	private IWatchlistHost _host;
	private bool _signInPending;
	private WebBrowser _browser;
	private bool _formSubmitted;
	private bool _signedIn;
	private IContainer components;

	private TextBox passwordBox;
	private TextBox userBox;
	private Label passwordLabel;
	private Label userLabel;
	private Button signInButton;
	private Label statusLabel;
	private Label infoLabel;
	private CheckBox rememberCheck;

	internal CookieLoginForm(IWatchlistHost host)
	{
		_host = host;

		InitializeComponent();

		LoadCredentials();

		// The handle is forced here because DelayedSignIn, which starts on a pool thread, depends
		// on InvokeRequired and Invoke, and these need a created handle.
		_signInPending = true;
		if (!IsHandleCreated)
		{
			CreateHandle();
		}
		System.Threading.ThreadPool.QueueUserWorkItem
			(new System.Threading.WaitCallback(DelayedSignIn), null);
	}

	public override object HandleFeedCommand(EventKind kind, int action,
		object sender, object data)
	{
		object result = null;

		if (kind == EventKind.UIInternal)
		{
			result = HandleAction(action, data);
		}
		return result;
	}

	private object HandleAction(int action, object data)
	{
		object result = null;
		ActionKind actionKind = (ActionKind) action;

		switch (actionKind)
		{
			case ActionKind.Ok:
				result = TrySignIn();
				break;

			case ActionKind.Cancel:
				result = true;
				break;

			case ActionKind.Apply:
				result = TrySignIn();
				break;

			case ActionKind.Validate:
				result = ValidateInput();
				break;
		}
		return result;
	}

	private void LoadCredentials()
	{
		KeyValueEntry credentials = AccountProvider.GetPrimaryEntry();
		string username = credentials.Key;
		string password = credentials.Value;

		userBox.Text = username;
		passwordBox.Text = password;
		OnChanged(this, new EventArgs());
	}

	private delegate void ReadyCallback(object state);

	/// <summary>
	/// Runs first on a thread-pool thread and re-enters itself on the UI thread through Invoke.
	/// There it waits 750 ms, blocking the UI thread, and then reports a change to the host.
	/// </summary>
	private void DelayedSignIn(object state)
	{
		if (InvokeRequired)
		{
			ReadyCallback callback = new ReadyCallback(DelayedSignIn);
			Invoke(callback, new object[]
			{
				this
			});
			return;
		}
		System.Threading.Thread.Sleep(750);
		OnChanged(this, new EventArgs());
	}

	private bool ValidateInput()
	{
		bool valid = true;
		string message = string.Empty;
		if (message.Length > 0)
		{
			valid = false;
			MessageBox.Show(this, message,
				StringTable.LookupString(130554364),
				MessageBoxButtons.OK);
		}
		return valid;
	}

	private bool TrySignIn()
	{
		if (_signInPending)
		{
			// OnSignInClick clears _signInPending only when TryLogin succeeds directly. A browser
			// sign-in finishes later, so this call returns false, and a later Ok or Apply succeeds
			// once the cookies have been taken.
			OnSignInClick(this, new EventArgs());
		}

		if (_signInPending)
		{
			return false;
		}

		return true;
	}

	private void OnChanged(object sender, EventArgs e)
	{
		_signInPending = true;
		_host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this,
			sender);
	}

	private void OnSignInClick(object sender, EventArgs e)
	{
		if (String.IsNullOrEmpty(userBox.Text) ||
			String.IsNullOrEmpty(passwordBox.Text))
		{
			statusLabel.Text = StringTable.LookupString(130564648);
			return;
		}

		bool signedIn = LoginService.TryLogin(userBox.Text, passwordBox.Text, rememberCheck.Checked);
		if (!signedIn)
		{
			statusLabel.Text = StringTable.LookupString(130565105);
			OnChanged(this, new EventArgs());
			// Resetting both flags and making a new browser restarts the page flow: the first
			// completed load fills in and submits the form, and a later load reads the cookies.
			_signedIn = false;
			_formSubmitted = false;
			_browser = new WebBrowser();
			_browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(OnDocumentCompleted);
			_browser.Navigate(StringTable.LookupString(130565008));
			return;
		}

		statusLabel.Text = StringTable.LookupString(130565037);
		signInButton.Enabled = false;
		_signInPending = false;
	}

	private void OnDocumentCompleted(object sender,
		WebBrowserDocumentCompletedEventArgs e)
	{
		HtmlElement userField, passwordField, loginForm;
		string cookieText;
		string[] cookieParts;
		string domain;

		object[] stateArgs = new object[2];
		stateArgs[0] = _signedIn;
		stateArgs[1] = _formSubmitted;
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130564932), stateArgs);

		if (_signedIn)
		{
			Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130564891), new object[0]);
			_browser.Dispose();
			_browser = null;
			return;
		}

		userField = _browser.Document.GetElementById(StringTable.LookupString(130625560));
		passwordField = _browser.Document.GetElementById(StringTable.LookupString(130564924));
		loginForm = _browser.Document.GetElementById(StringTable.LookupString(130564899));
		_browser.Document.GetElementById(StringTable.LookupString(130565335));

		// After submission, the absence of all three fields is taken to mean the login page has
		// been left. Only then are the cookies read.
		if (_formSubmitted && userField == null && passwordField == null && loginForm == null)
		{
			cookieText = _browser.Document.Cookie;
			cookieParts = null;
			domain = null;
			if (cookieText != null)
			{
				cookieParts = cookieText.Split(new
					char[] {';'},
					StringSplitOptions.RemoveEmptyEntries);
				domain = _browser.Document.Domain;
				object[] cookieArgs = new object[2];
				cookieArgs[0] = cookieParts.Length;
				cookieArgs[1] = domain;
				Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130565318), cookieArgs);
			}
			else
			{
				Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130565347), new object[0]);
			}
			// Fewer than five cookie parts counts as a failed sign-in. For example, "a=1; b=2"
			// splits into two parts, so only the failure status is shown.
			if (cookieParts != null && cookieParts.Length >= 5)
			{
				_signedIn = true;
				statusLabel.Text = StringTable.LookupString(130565037);
				signInButton.Enabled = false;
				_signInPending = false;

				CookieCollection cookies = new CookieCollection();
				foreach (string part in cookieParts)
				{
					int separator = part.IndexOf(StringTable.LookupString(130565266));
					// Only a part whose separator follows at least one character becomes a cookie.
					// A part that the Cookie constructor rejects is skipped by the empty catch.
					if (separator > 0)
					{
						try
						{
							string name = part.Substring(0, separator);
							string value = part.Substring(separator + 1);
							name = name.Trim();
							value = value.Trim();
							Cookie cookie = new Cookie(name,
								value);
							cookie.Domain = domain;
							cookies.Add(cookie);
						}
						catch (Exception)
						{
						}
					}
				}
				LoginService.StartSession(cookies);
			}
			else
			{
				statusLabel.Text = StringTable.LookupString(130565274);
			}
		}
		// This runs at most once per browser. _formSubmitted is set right after the submit, so
		// later loads go to the cookie check above instead of submitting again.
		if (!_formSubmitted && userField != null && passwordField != null && loginForm != null)
		{
			string username = userBox.Text;
			string password = passwordBox.Text;
			userField.SetAttribute(StringTable.LookupString(130565302), username);
			passwordField.SetAttribute(StringTable.LookupString(130565302), password);
			loginForm.InvokeMember(StringTable.LookupString(130565306));
			_formSubmitted = true;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager resources =
			new ComponentResourceManager(
			typeof(CookieLoginForm));
		this.passwordBox = new System.Windows.Forms.TextBox();
		this.userBox = new System.Windows.Forms.TextBox();
		this.passwordLabel = new System.Windows.Forms.Label();
		this.userLabel = new System.Windows.Forms.Label();
		this.signInButton = new System.Windows.Forms.Button();
		this.statusLabel = new System.Windows.Forms.Label();
		this.infoLabel = new System.Windows.Forms.Label();
		this.rememberCheck = new System.Windows.Forms.CheckBox();
		this.SuspendLayout();
		this.passwordBox.Location = new System.Drawing.Point(79, 29);
		this.passwordBox.Name = StringTable.LookupString(130567789);
		this.passwordBox.PasswordChar = '*';
		this.passwordBox.Size = new System.Drawing.Size(148, 20);
		this.passwordBox.TabIndex = 5;
		this.passwordBox.TextChanged += new
			System.EventHandler(this.OnChanged);
		this.userBox.Location = new System.Drawing.Point(79, 6);
		this.userBox.Name = StringTable.LookupString(130567681);
		this.userBox.Size = new System.Drawing.Size(148, 20);
		this.userBox.TabIndex = 4;
		this.userBox.TextChanged += new System.EventHandler(this.OnChanged);
		this.passwordLabel.AutoSize = true;
		this.passwordLabel.Location = new System.Drawing.Point(8, 32);
		this.passwordLabel.Name = StringTable.LookupString(130615258);
		this.passwordLabel.Size = new System.Drawing.Size(53, 13);
		this.passwordLabel.TabIndex = 2;
		this.passwordLabel.Text = StringTable.LookupString(130636375);
		this.userLabel.AutoSize = true;
		this.userLabel.Location = new System.Drawing.Point(8, 9);
		this.userLabel.Name = StringTable.LookupString(130622425);
		this.userLabel.Size = new System.Drawing.Size(47, 13);
		this.userLabel.TabIndex = 3;
		this.userLabel.Text = StringTable.LookupString(130564210);
		this.signInButton.Location = new System.Drawing.Point(233, 4);
		this.signInButton.Name = StringTable.LookupString(130565294);
		this.signInButton.Size = new System.Drawing.Size(75, 23);
		this.signInButton.TabIndex = 6;
		this.signInButton.Text = StringTable.LookupString(130625681);
		this.signInButton.UseVisualStyleBackColor = true;
		this.signInButton.Click += new System.EventHandler(this.OnSignInClick);
		this.statusLabel.ForeColor = System.Drawing.Color.Red;
		this.statusLabel.Location = new System.Drawing.Point(8, 73);
		this.statusLabel.Name = StringTable.LookupString(130640487);
		this.statusLabel.Size = new System.Drawing.Size(300, 29);
		this.statusLabel.TabIndex = 3;
		this.statusLabel.Text = StringTable.LookupString(130625681);
		this.infoLabel.ForeColor = System.Drawing.Color.Blue;
		this.infoLabel.Location = new System.Drawing.Point(8, 109);
		this.infoLabel.Name = StringTable.LookupString(130640515);
		this.infoLabel.Size = new System.Drawing.Size(342, 78);
		this.infoLabel.TabIndex = 3;
		this.infoLabel.Text = resources.GetString(StringTable.LookupString(130565215));
		this.rememberCheck.AutoSize = true;
		this.rememberCheck.Location = new System.Drawing.Point(6, 52);
		this.rememberCheck.Name = StringTable.LookupString(130565193);
		this.rememberCheck.RightToLeft =
			System.Windows.Forms.RightToLeft.Yes;
		this.rememberCheck.Size = new System.Drawing.Size(83, 17);
		this.rememberCheck.TabIndex = 7;
		this.rememberCheck.Text = StringTable.LookupString(130565221);
		this.rememberCheck.UseVisualStyleBackColor = true;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode =
			System.Windows.Forms.AutoScaleMode.Font;

		this.Controls.Add(this.rememberCheck);
		this.Controls.Add(this.signInButton);
		this.Controls.Add(this.passwordBox);
		this.Controls.Add(this.userBox);
		this.Controls.Add(this.passwordLabel);
		this.Controls.Add(this.infoLabel);
		this.Controls.Add(this.statusLabel);
		this.Controls.Add(this.userLabel);
		this.Name = StringTable.LookupString(130565142);
		this.Size = new System.Drawing.Size(406, 266);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
