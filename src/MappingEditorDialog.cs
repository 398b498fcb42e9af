using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Modal bulk editor for exchange and symbol pairs: a two-column grid with OK and Cancel. Rows
/// missing either value are left out of GetMappings.
/// </summary>
internal sealed class MappingEditorDialog : Form
{
    private DataGridView grid;
    private Panel buttonPanel;
    private Button okButton;
    private Button cancelButton;

    internal MappingEditorDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Adds one row per pair: the exchange in the first column, the symbol in the second.
    /// </summary>
    internal void SetMappings(List<string[]> mappings)
    {
        foreach (string[] pair in mappings)
        {
            grid.Rows.Add(pair[0], pair[1]);
        }
    }

    internal List<string[]> GetMappings()
    {
        List<string[]> mappings = new List<string[]>();
        foreach (DataGridViewRow row in grid.Rows)
        {
            string exchange = row.Cells[0].Value as string;
            string symbol = row.Cells[1].Value as string;
            if (!string.IsNullOrEmpty(exchange) && !string.IsNullOrEmpty(symbol))
            {
                mappings.Add(new string[] { exchange.Trim(), symbol.Trim() });
            }
        }
        return mappings;
    }

    private void OnOkClick(object sender, EventArgs e)
    {
        grid.EndEdit();
        DialogResult = DialogResult.OK;
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    private void InitializeComponent()
    {
        grid = new DataGridView();
        buttonPanel = new Panel();
        okButton = new Button();
        cancelButton = new Button();
        buttonPanel.SuspendLayout();
        this.SuspendLayout();
        grid.Dock = DockStyle.Fill;
        grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        grid.Columns.Add(StringTable.LookupString(130615770), StringTable.LookupString(130615770));
        grid.Columns.Add(StringTable.LookupString(130629304), StringTable.LookupString(130629304));
        okButton.Location = new System.Drawing.Point(104, 3);
        okButton.Size = new System.Drawing.Size(75, 23);
        okButton.Text = StringTable.LookupString(130614833);
        okButton.Click += new EventHandler(OnOkClick);
        cancelButton.Location = new System.Drawing.Point(185, 3);
        cancelButton.Size = new System.Drawing.Size(75, 23);
        cancelButton.Text = StringTable.LookupString(130619510);
        cancelButton.Click += new EventHandler(OnCancelClick);
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Size = new System.Drawing.Size(270, 29);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(270, 306);
        this.Controls.Add(grid);
        this.Controls.Add(buttonPanel);
        this.StartPosition = FormStartPosition.Manual;
        buttonPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
