using System;
using System.Windows.Forms;

/// <summary>
/// Lets the user confirm or change the symbol and market an import file is loaded under.
/// </summary>
internal sealed class SelectionDialog : Form
{
    private TextBox symbolBox = new TextBox();
    private ComboBox marketBox = new ComboBox();

    internal SelectionDialog(string file)
    {
        Label label = new Label();
        label.Text = file;
        label.AutoSize = true;
        foreach (string name in ExchangeRegistry.GetFeedNames())
        {
            marketBox.Items.Add(name);
        }
        Button okButton = new Button();
        okButton.Text = StringTable.LookupString(130614833);
        okButton.DialogResult = DialogResult.OK;
        Button cancelButton = new Button();
        cancelButton.Text = StringTable.LookupString(130619510);
        cancelButton.DialogResult = DialogResult.Cancel;

        FlowLayoutPanel panel = new FlowLayoutPanel();
        panel.Dock = DockStyle.Fill;
        panel.Controls.AddRange(new Control[] { label, symbolBox, marketBox, okButton, cancelButton });
        panel.SetFlowBreak(label, true);
        this.Controls.Add(panel);
        this.AcceptButton = okButton;
        this.CancelButton = cancelButton;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.ClientSize = new System.Drawing.Size(420, 80);
    }

    internal void SetInputText(string text)
    {
        symbolBox.Text = text;
    }

    /// <summary>
    /// Selects the market of this name, ignoring case; an unknown name is shown as typed.
    /// </summary>
    internal void SelectItem(string name)
    {
        foreach (object item in marketBox.Items)
        {
            if (string.Compare(item.ToString(), name, true) == 0)
            {
                marketBox.SelectedItem = item;
                return;
            }
        }
        marketBox.Text = name;
    }

    /// <summary>
    /// The market chosen.
    /// </summary>
    internal string GetChosenName()
    {
        return marketBox.Text.Trim();
    }

    /// <summary>
    /// The symbol typed.
    /// </summary>
    internal string GetValue()
    {
        return symbolBox.Text.Trim();
    }
}
