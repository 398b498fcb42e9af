using System;
using System.Windows.Forms;

/// <summary>
/// Asks for the first and last day of a history download.
/// </summary>
internal sealed class DateRangeDialog : Form
{
    private DateTimePicker startPicker = new DateTimePicker();
    private DateTimePicker endPicker = new DateTimePicker();

    internal DateRangeDialog()
    {
        Button okButton = new Button();
        okButton.Text = StringTable.LookupString(130614833);
        okButton.DialogResult = DialogResult.OK;
        Button cancelButton = new Button();
        cancelButton.Text = StringTable.LookupString(130619510);
        cancelButton.DialogResult = DialogResult.Cancel;

        FlowLayoutPanel panel = new FlowLayoutPanel();
        panel.Dock = DockStyle.Fill;
        panel.Controls.AddRange(new Control[] { startPicker, endPicker, okButton, cancelButton });
        this.Controls.Add(panel);
        this.AcceptButton = okButton;
        this.CancelButton = cancelButton;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ClientSize = new System.Drawing.Size(420, 64);
    }

    internal DateTime GetStartDate()
    {
        return startPicker.Value.Date;
    }

    internal DateTime GetEndDate()
    {
        return endPicker.Value.Date;
    }
}
