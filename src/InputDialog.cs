/*
 * Modal prompt that collects one line of text, upper-cased as it is typed. OK is also the form's
 * accept button, so Enter runs the same check. Callers read inputBox after ShowDialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class InputDialog : Form
{
	private System.Windows.Forms.Button okButton;
	private System.ComponentModel.Container components;
	private System.Windows.Forms.Label titleLabel;
	private System.Windows.Forms.Label promptLabel;
	internal System.Windows.Forms.TextBox inputBox;

	public InputDialog()
	{
		InitializeComponent();
	}

	private void OnOkClick(object sender, System.EventArgs e)
	{
		// Empty input shows an error and keeps the dialog open, with focus back in the box.
		if (inputBox.Text.Length == 0)
		{
			MessageBox.Show(StringTable.LookupString(130563517), StringTable.LookupString(130620167), MessageBoxButtons.OK, MessageBoxIcon.Error);
			inputBox.Focus();
			return;
		}

		this.DialogResult = DialogResult.OK;
		this.Close();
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
		this.titleLabel = new System.Windows.Forms.Label();
		this.inputBox = new System.Windows.Forms.TextBox();
		this.promptLabel = new System.Windows.Forms.Label();
		this.okButton = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// titleLabel
		// 
		this.titleLabel.Dock = DockStyle.Top;
		this.titleLabel.Location = new System.Drawing.Point(0, 0);
		this.titleLabel.Name = StringTable.LookupString(130622425);
		this.titleLabel.Size = new System.Drawing.Size(314, 62);
		this.titleLabel.TabIndex = 0;
		this.titleLabel.Text = StringTable.LookupString(130563398);
		this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
		// 
		// inputBox
		// 
		this.inputBox.CharacterCasing = CharacterCasing.Upper;
		this.inputBox.Location = new System.Drawing.Point(126, 69);
		this.inputBox.Name = StringTable.LookupString(130563781);
		this.inputBox.Size = new System.Drawing.Size(83, 20);
		this.inputBox.TabIndex = 1;
		// 
		// promptLabel
		// 
		this.promptLabel.Location = new System.Drawing.Point(52, 69);
		this.promptLabel.Name = StringTable.LookupString(130615258);
		this.promptLabel.Size = new System.Drawing.Size(68, 20);
		this.promptLabel.TabIndex = 2;
		this.promptLabel.Text = StringTable.LookupString(130563825);
		this.promptLabel.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// okButton
		// 
		this.okButton.Location = new System.Drawing.Point(94, 104);
		this.okButton.Name = StringTable.LookupString(130563811);
		this.okButton.Size = new System.Drawing.Size(73, 21);
		this.okButton.TabIndex = 3;
		this.okButton.Text = StringTable.LookupString(130658069);
		this.okButton.Click += new System.EventHandler(this.OnOkClick);
		// 
		// InputDialog
		// 
		this.AcceptButton = this.okButton;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(314, 161);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.promptLabel);
		this.Controls.Add(this.inputBox);
		this.Controls.Add(this.titleLabel);
		this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
		this.Name = StringTable.LookupString(130563735);
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterScreen;
		this.Text = StringTable.LookupString(130563725);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
