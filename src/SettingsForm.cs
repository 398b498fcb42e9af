/*
 * Builds a fixed-size settings window with two radio buttons in a group box, with skip checked, a
 * days box preset to 30 and a checked check box.
 */
using System.ComponentModel; 
using System.Drawing; 
using System.Windows.Forms; 

public sealed class SettingsForm : Form
{
    private System.ComponentModel.IContainer components = null;

    Button btnOk;
    Label lblStatus;
    GroupBox groupBox1;
    RadioButton rdoSkip;
    /// <summary>
    /// The two radio buttons share groupBox1, so checking one clears the other.
    /// </summary>
    RadioButton rdoScan;
    TextBox txtDays;
    CheckBox chkUpdateImex;
    
    public SettingsForm()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnOk = new System.Windows.Forms.Button();
        this.lblStatus = new System.Windows.Forms.Label();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.rdoScan = new System.Windows.Forms.RadioButton();
        this.rdoSkip = new System.Windows.Forms.RadioButton();
        this.txtDays = new System.Windows.Forms.TextBox();
        this.chkUpdateImex = new System.Windows.Forms.CheckBox();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // btnOk
        // 
        this.btnOk.BackColor = System.Drawing.SystemColors.Highlight;
        this.btnOk.ForeColor = System.Drawing.SystemColors.ControlText;
        this.btnOk.Location = new System.Drawing.Point(279, 5);
        this.btnOk.Name = "btnOk";
        this.btnOk.Size = new System.Drawing.Size(57, 23);
        this.btnOk.TabIndex = 0;
        this.btnOk.Text = "OK";
        this.btnOk.UseVisualStyleBackColor = false;
        // 
        // lblStatus
        // 
        this.lblStatus.AutoSize = true;
        this.lblStatus.Location = new System.Drawing.Point(143, 10);
        this.lblStatus.Name = "lblStatus";
        this.lblStatus.Size = new System.Drawing.Size(82, 13);
        this.lblStatus.TabIndex = 1;
        this.lblStatus.Text = "Past Days for new export";
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.rdoSkip);
        this.groupBox1.Controls.Add(this.rdoScan);
        this.groupBox1.Location = new System.Drawing.Point(2, -2);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(132, 62);
        this.groupBox1.TabIndex = 2;
        this.groupBox1.TabStop = false;
        // 
        // rdoScan
        // 
        this.rdoScan.AutoSize = true;
        this.rdoScan.Location = new System.Drawing.Point(7, 12);
        this.rdoScan.Name = "rdoScan";
        this.rdoScan.Size = new System.Drawing.Size(122, 17);
        this.rdoScan.TabIndex = 0;
        this.rdoScan.TabStop = true;
        this.rdoScan.Text = "Scan all exchanges";
        this.rdoScan.UseVisualStyleBackColor = true;
        // 
        // rdoSkip
        // 
        this.rdoSkip.AutoSize = true;
        this.rdoSkip.Checked = true;
        this.rdoSkip.Location = new System.Drawing.Point(6, 35);
        this.rdoSkip.Name = "rdoSkip";
        this.rdoSkip.Size = new System.Drawing.Size(109, 17);
        this.rdoSkip.TabIndex = 0;
        this.rdoSkip.TabStop = true;
        this.rdoSkip.Text = "Skip exchanges";
        this.rdoSkip.UseVisualStyleBackColor = true;
        // 
        // txtDays
        // 
        this.txtDays.Location = new System.Drawing.Point(230, 7);
        this.txtDays.Name = "txtDays";
        this.txtDays.Size = new System.Drawing.Size(43, 20);
        this.txtDays.TabIndex = 3;
        this.txtDays.Text = "30";
        this.txtDays.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        // 
        // chkUpdateImex
        // 
        this.chkUpdateImex.AutoSize = true;
        this.chkUpdateImex.Checked = true;
        this.chkUpdateImex.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chkUpdateImex.Location = new System.Drawing.Point(144, 35);
        this.chkUpdateImex.Name = "chkUpdateImex";
        this.chkUpdateImex.Size = new System.Drawing.Size(112, 17);
        this.chkUpdateImex.TabIndex = 4;
        this.chkUpdateImex.Text = "Enable Imex File";
        this.chkUpdateImex.UseVisualStyleBackColor = true;
        // 
        // SettingsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(337, 63);
        this.Controls.Add(this.chkUpdateImex);
        this.Controls.Add(this.txtDays);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.lblStatus);
        this.Controls.Add(this.btnOk);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "EnableSchemaUpdatesForm";
        this.Text = "EnableSchemaUpdatesForm";
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
