using System;
using System.Windows.Forms;

/// <summary>
/// Tells the user that a file in the import folder was not recognised, and why.
/// </summary>
internal sealed class FileInfoDialog : Form
{
    internal FileInfoDialog(string file, string message)
    {
        Label label = new Label();
        label.Text = file + Environment.NewLine + message;
        label.Dock = DockStyle.Fill;
        Button okButton = new Button();
        okButton.Text = StringTable.LookupString(130614833);
        okButton.DialogResult = DialogResult.OK;
        okButton.Dock = DockStyle.Bottom;

        this.Controls.Add(label);
        this.Controls.Add(okButton);
        this.AcceptButton = okButton;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.ClientSize = new System.Drawing.Size(420, 120);
    }
}
