using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The registration window of the main form: shows the licence it is given (id, customer,
/// expiry, whether it is in force, and its feature flags) and closes with OK.
/// </summary>
internal sealed class rh : Form
{
    private TextBox txtDetails;
    private Button btnOk;

    internal rh(QuoteSettings licence)
    {
        this.InitializeComponent();
        this.txtDetails.Lines = new string[]
        {
            "Licence: " + licence.GetTicker(),
            "Customer: " + licence.GetCurrency(),
            "Expires: " + licence.GetLastUpdated().ToShortDateString(),
            "Active: " + (licence.GetEnabled() ? "yes" : "no"),
            "Features: " + licence.GetProvider(),
        };
    }

    private void InitializeComponent()
    {
        this.txtDetails = new TextBox();
        this.btnOk = new Button();
        this.SuspendLayout();
        this.txtDetails.Location = new Point(12, 12);
        this.txtDetails.Size = new Size(360, 100);
        this.txtDetails.Multiline = true;
        this.txtDetails.ReadOnly = true;
        this.btnOk.Location = new Point(297, 122);
        this.btnOk.Size = new Size(75, 23);
        this.btnOk.Text = "OK";
        this.btnOk.DialogResult = DialogResult.OK;
        this.AcceptButton = this.btnOk;
        this.ClientSize = new Size(384, 157);
        this.Controls.Add(this.txtDetails);
        this.Controls.Add(this.btnOk);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Text = "Registration";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
