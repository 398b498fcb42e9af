using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the low and high limits of a price alert on one symbol and for what the alert does.
/// Both limits start at the given price; a limit of 0 switches that side off. OK and Cancel close
/// it with their DialogResult.
/// </summary>
internal sealed class RangeDialog : Form
{
    private NumericUpDown numMin;
    private NumericUpDown numMax;
    private ComboBox cmbMode;
    private Button btnOk;
    private Button btnCancel;

    internal RangeDialog(string code, float price)
    {
        this.InitializeComponent();
        this.Text = code;
        this.SetMin(price);
        this.SetMax(price);
    }

    internal void SetMin(float value)
    {
        this.numMin.Value = (decimal)Math.Max(0f, value);
    }

    internal void SetMax(float value)
    {
        this.numMax.Value = (decimal)Math.Max(0f, value);
    }

    internal float GetMin()
    {
        return (float)this.numMin.Value;
    }

    internal float GetMax()
    {
        return (float)this.numMax.Value;
    }

    internal AlertKind GetSelectedMode()
    {
        return (AlertKind)this.cmbMode.SelectedItem;
    }

    private void InitializeComponent()
    {
        this.numMin = new NumericUpDown();
        this.numMax = new NumericUpDown();
        this.cmbMode = new ComboBox();
        this.btnOk = new Button();
        this.btnCancel = new Button();
        this.SuspendLayout();
        this.numMin.Location = new Point(80, 12);
        this.numMin.Size = new Size(120, 20);
        this.numMin.DecimalPlaces = 4;
        this.numMin.Maximum = 1000000000m;
        this.numMax.Location = new Point(80, 38);
        this.numMax.Size = new Size(120, 20);
        this.numMax.DecimalPlaces = 4;
        this.numMax.Maximum = 1000000000m;
        this.cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cmbMode.Location = new Point(80, 64);
        this.cmbMode.Size = new Size(120, 21);
        this.cmbMode.Items.AddRange(new object[] { AlertKind.BeepAndMsgBox, AlertKind.BeepOnly, AlertKind.NoAction });
        this.cmbMode.SelectedIndex = 0;
        this.btnOk.DialogResult = DialogResult.OK;
        this.btnOk.Location = new Point(44, 96);
        this.btnOk.Size = new Size(75, 23);
        this.btnOk.Text = StringTable.LookupString(130614833);
        this.btnCancel.DialogResult = DialogResult.Cancel;
        this.btnCancel.Location = new Point(125, 96);
        this.btnCancel.Size = new Size(75, 23);
        this.btnCancel.Text = StringTable.LookupString(130619510);
        this.AcceptButton = this.btnOk;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new Size(214, 131);
        this.Controls.AddRange(new Control[] { this.numMin, this.numMax, this.cmbMode, this.btnOk, this.btnCancel });
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
    }
}
