using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Tells the user that the licence runs out soon (or has run out): shows the licence id, the
/// customer and the expiry date, one a line, with an OK button.
/// </summary>
internal sealed class DateNoticeForm : Form
{
    private Label lblNotice;
    private Button btnOk;

    internal DateNoticeForm(DateTime expiry, string licenceId, string customer)
    {
        this.InitializeComponent();
        this.lblNotice.Text = string.Join(Environment.NewLine, licenceId, customer, expiry.ToShortDateString());
    }

    private void InitializeComponent()
    {
        this.lblNotice = new Label();
        this.btnOk = new Button();
        this.SuspendLayout();
        this.lblNotice.Location = new Point(12, 12);
        this.lblNotice.Size = new Size(360, 60);
        this.btnOk.Location = new Point(297, 82);
        this.btnOk.Size = new Size(75, 23);
        this.btnOk.Text = StringTable.LookupString(130614833);
        this.btnOk.DialogResult = DialogResult.OK;
        this.AcceptButton = this.btnOk;
        this.ClientSize = new Size(384, 117);
        this.Controls.Add(this.lblNotice);
        this.Controls.Add(this.btnOk);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ResumeLayout(false);
    }
}
