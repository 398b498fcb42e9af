using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The registration window of the main form: hosts the registration panel, given the licence's
/// id, token and feature flags, and closes with OK. As in ReportViewForm, the panel posts to the
/// section-seven address and loads its logo from the section-twelve address.
/// </summary>
internal sealed class RegistrationForm : Form
{
    private RegistrationPanel registrationPanel;
    private Button btnOk;

    internal RegistrationForm(QuoteSettings licence)
    {
        this.InitializeComponent();
        this.registrationPanel = new RegistrationPanel(licence.GetTicker(), licence.GetMarket(), licence.GetProvider(), ResourceLookup.ReadSectionSeven().Url, ResourceLookup.ReadSectionTwelve().Url);
        this.Controls.Add(this.registrationPanel);
    }

    private void InitializeComponent()
    {
        this.btnOk = new Button();
        this.SuspendLayout();
        this.btnOk.Location = new Point(505, 471);
        this.btnOk.Size = new Size(75, 23);
        this.btnOk.Text = StringTable.LookupString(130614833);
        this.btnOk.DialogResult = DialogResult.OK;
        this.ClientSize = new Size(592, 506);
        this.Controls.Add(this.btnOk);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
