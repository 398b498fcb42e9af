/*
 * Shows a window that switches between a browser page and a registration panel for one URL. The
 * constructor reads three page addresses from ResourceLookup, places both views in the bottom
 * panel, starts the browser on the section-five page and selects the web view. The two label click
 * handlers toggle which view is visible and restyle the labels. The copy button puts the
 * constructor's URL on the clipboard.
 */
using System;
using System.Windows.Forms;

internal sealed class ReportViewForm : Form
{
	public ReportViewForm(string url, string dataKey, EntryKind kind)
	{
		this.url = url;
		this.dataKey = dataKey;
		this.InitializeComponent();
		this.urlText.Text = url;
		this.tablePage = ResourceLookup.ReadSectionSeven();
		this.webPage = ResourceLookup.ReadSectionFive();
		this.auxPage = ResourceLookup.ReadSectionTwelve();
		// The registration panel posts to the section-seven address, loads its logo from the
		// section-twelve address and shares the bottom panel with the browser.
		this.recordControl = new RegistrationPanel(url, dataKey, kind, this.tablePage.Url, this.auxPage.Url);
		this.recordControl.Dock = DockStyle.Fill;
		this.bottomPanel.Controls.Add(this.recordControl);
		this.webBrowser.Dock = DockStyle.Fill;
		this.webBrowser.IsWebBrowserContextMenuEnabled = false;
		this.webBrowser.Navigate(this.webPage.Url);
		// Calling the handler directly gives the same starting state as a click: browser shown,
		// panel hidden.
		this.webViewLabel_Click(this.webViewLabel, new EventArgs());
	}

	/// <summary>
	/// Each label handler shows one view, hides the other, and marks the selected label with a
	/// border and LightCyan while the other goes plain Turquoise.
	/// </summary>
	private void webViewLabel_Click(object sender, EventArgs e)
	{
		this.webBrowser.Visible = true;
		this.recordControl.Visible = false;
		this.webViewLabel.BorderStyle = BorderStyle.FixedSingle;
		this.webViewLabel.BackColor = System.Drawing.Color.LightCyan;
		this.tableViewLabel.BorderStyle = BorderStyle.None;
		this.tableViewLabel.BackColor = System.Drawing.Color.Turquoise;
	}

	private void tableViewLabel_Click(object sender, EventArgs e)
	{
		this.recordControl.Visible = true;
		this.webBrowser.Visible = false;
		this.tableViewLabel.BorderStyle = BorderStyle.FixedSingle;
		this.tableViewLabel.BackColor = System.Drawing.Color.LightCyan;
		this.webViewLabel.BorderStyle = BorderStyle.None;
		this.webViewLabel.BackColor = System.Drawing.Color.Turquoise;
	}

	private void copyButton_Click(object sender, EventArgs e)
	{
		// Copies the URL given to the constructor rather than the text box content, so edits in
		// the box are not copied.
		Clipboard.SetText(this.url);
		MessageBox.Show("Copied To Clipboard", "Collectors Setting");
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
		this.topPanel = new Panel();
		this.copyButton = new Button();
		this.tableViewLabel = new Label();
		this.webViewLabel = new Label();
		this.urlLabel = new Label();
		this.urlText = new TextBox();
		this.bottomPanel = new Panel();
		this.webBrowser = new WebBrowser();
		this.topPanel.SuspendLayout();
		this.bottomPanel.SuspendLayout();
		base.SuspendLayout();
		this.topPanel.BackColor = System.Drawing.SystemColors.Control;
		this.topPanel.BorderStyle = BorderStyle.FixedSingle;
		this.topPanel.Controls.Add(this.copyButton);
		this.topPanel.Controls.Add(this.tableViewLabel);
		this.topPanel.Controls.Add(this.webViewLabel);
		this.topPanel.Controls.Add(this.urlLabel);
		this.topPanel.Controls.Add(this.urlText);
		this.topPanel.Dock = DockStyle.Top;
		this.topPanel.Location = new System.Drawing.Point(0, 0);
		this.topPanel.Name = "_ctlTopPanel";
		this.topPanel.Size = new System.Drawing.Size(591, 48);
		this.topPanel.TabIndex = 0;
		this.copyButton.Location = new System.Drawing.Point(445, 22);
		this.copyButton.Name = "_ctlCopyButton";
		this.copyButton.Size = new System.Drawing.Size(142, 23);
		this.copyButton.TabIndex = 3;
		this.copyButton.Text = "Copy To Clipboard";
		this.copyButton.UseVisualStyleBackColor = true;
		this.copyButton.Click += new EventHandler(this.copyButton_Click);
		this.tableViewLabel.BackColor = System.Drawing.Color.Turquoise;
		this.tableViewLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
		this.tableViewLabel.Location = new System.Drawing.Point(157, 7);
		this.tableViewLabel.Name = "_ctlTableViewLabel";
		this.tableViewLabel.Size = new System.Drawing.Size(150, 30);
		this.tableViewLabel.TabIndex = 2;
		this.tableViewLabel.Text = "Table View";
		this.tableViewLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.tableViewLabel.Click += new EventHandler(this.tableViewLabel_Click);
		this.webViewLabel.BackColor = System.Drawing.Color.Turquoise;
		this.webViewLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
		this.webViewLabel.Location = new System.Drawing.Point(3, 7);
		this.webViewLabel.Name = "_ctlWebViewLabel";
		this.webViewLabel.Size = new System.Drawing.Size(150, 30);
		this.webViewLabel.TabIndex = 2;
		this.webViewLabel.Text = "Web View";
		this.webViewLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.webViewLabel.Click += new EventHandler(this.webViewLabel_Click);
		this.urlLabel.AutoSize = true;
		this.urlLabel.Location = new System.Drawing.Point(402, 7);
		this.urlLabel.Name = "_ctlURLLabel";
		this.urlLabel.Size = new System.Drawing.Size(32, 13);
		this.urlLabel.TabIndex = 2;
		this.urlLabel.Text = "URL:";
		this.urlText.AcceptsReturn = true;
		this.urlText.BackColor = System.Drawing.SystemColors.Control;
		this.urlText.Font = new System.Drawing.Font("Tahoma", 7.5f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
		this.urlText.ForeColor = System.Drawing.Color.Green;
		this.urlText.Location = new System.Drawing.Point(445, 2);
		this.urlText.Name = "_ctlURLText";
		this.urlText.Size = new System.Drawing.Size(142, 19);
		this.urlText.TabIndex = 1;
		this.bottomPanel.Controls.Add(this.webBrowser);
		this.bottomPanel.Dock = DockStyle.Fill;
		this.bottomPanel.Location = new System.Drawing.Point(0, 48);
		this.bottomPanel.Name = "_ctlBottomPanel";
		this.bottomPanel.Size = new System.Drawing.Size(591, 481);
		this.bottomPanel.TabIndex = 1;
		this.webBrowser.Location = new System.Drawing.Point(222, 145);
		this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
		this.webBrowser.Name = "_ctlWebBrowser";
		this.webBrowser.Size = new System.Drawing.Size(366, 296);
		this.webBrowser.TabIndex = 0;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new System.Drawing.Size(591, 529);
		base.Controls.Add(this.bottomPanel);
		base.Controls.Add(this.topPanel);
		base.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
		base.FormBorderStyle = FormBorderStyle.FixedSingle;
		this.Name = "RetriveDataForm";
		this.Text = "Retrive Data From URL";
		this.topPanel.ResumeLayout(false);
		this.topPanel.PerformLayout();
		this.bottomPanel.ResumeLayout(false);
		base.ResumeLayout(false);
	}

	private PageInfo webPage;

	private PageInfo tablePage;

	private PageInfo auxPage;

	private string url = string.Empty;

	private string dataKey = string.Empty;

	private RegistrationPanel recordControl;

	private System.ComponentModel.IContainer components;

	private Panel topPanel;

	private Panel bottomPanel;

	private WebBrowser webBrowser;

	private TextBox urlText;

	private Label urlLabel;

	private Label webViewLabel;

	private Label tableViewLabel;

	private Button copyButton;
}
