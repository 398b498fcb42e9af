/*
 * Lists the mapped exchanges from DataFolder so the caller can read the choice through
 * GetSelectedItem after the dialog closes.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel; 
using System.Drawing; 
using System.Windows.Forms; 

public sealed class SelectionForm : Form
{
    private System.ComponentModel.IContainer components = null;

    Button btnOk;
    Button btnCancel;
    Label lblStatus;
    ListBox lstExchanges;

    /// <summary>
    /// When no exchanges come back, the list stays empty, the error text is not shown, and the
    /// selection handler is never attached.
    /// </summary>
    public SelectionForm()
    {
        InitializeComponent();

        string error = null;
        List<string> exchanges = DataFolder.GetAllMappedExchanges(out error);
        if (exchanges == null || exchanges.Count == 0)
        {
            return;
        }

        foreach (string exchange in exchanges)
        {
            lstExchanges.Items.Add(exchange);
        }
        lstExchanges.SelectedIndexChanged += new EventHandler(lstExchanges_SelectedIndexChanged);

    }

    /// <summary>
    /// OK starts enabled; after the first selection change it tracks whether an item is selected.
    /// </summary>
    private void lstExchanges_SelectedIndexChanged(object sender, EventArgs e)
    {
        btnOk.Enabled = lstExchanges.SelectedItem != null;
    }

    internal string GetSelectedItem()
    {
        string exchange = null;
        if (lstExchanges.SelectedItem != null)
        {
            exchange = lstExchanges.SelectedItem.ToString();
        }
        return exchange;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Enter triggers OK through AcceptButton and Escape triggers Cancel through CancelButton, and
    /// Cancel also sets DialogResult.Cancel on its own.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.lblStatus = new System.Windows.Forms.Label();
        this.lstExchanges = new System.Windows.Forms.ListBox();
        this.SuspendLayout();
        // 
        // btnOk
        // 
        this.btnOk.Location = new System.Drawing.Point(19, 215);
        this.btnOk.Name = "btnOk";
        this.btnOk.Size = new System.Drawing.Size(75, 23);
        this.btnOk.TabIndex = 0;
        this.btnOk.Text = "OK";
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(125, 215);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 0;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // lblStatus
        // 
        this.lblStatus.AutoSize = true;
        this.lblStatus.Location = new System.Drawing.Point(12, 7);
        this.lblStatus.Name = "lblStatus";
        this.lblStatus.Size = new System.Drawing.Size(124, 13);
        this.lblStatus.TabIndex = 1;
        this.lblStatus.Text = "Select Mapped Exchange";
        // 
        // lstExchanges
        // 
        this.lstExchanges.FormattingEnabled = true;
        this.lstExchanges.Location = new System.Drawing.Point(12, 26);
        this.lstExchanges.Name = "lstExchanges";
        this.lstExchanges.Size = new System.Drawing.Size(384, 186);
        this.lstExchanges.TabIndex = 2;
        // 
        // SelectionForm
        // 
        this.AcceptButton = this.btnOk;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(408, 241);
        this.Controls.Add(this.lstExchanges);
        this.Controls.Add(this.lblStatus);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOk);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "EnterPinCode";
        this.Text = "Select Mapped Exchange";
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
