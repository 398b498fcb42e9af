/*
 * Modal text prompt: the caller sets the label and title, may prefill the box, shows the form,
 * then reads the text and the cancel state. OK refuses an empty entry unless the constructor's
 * last flag allows it.
 */
using System;
using System.Windows.Forms;

internal sealed class NameInputDialog : Form {
    private System.ComponentModel.IContainer components;
    private Button eq_ok_btn;
    private Button eq_cancel_btn;
    private Label eq_description;
    private TextBox eq_text;
    /// <summary>
    /// Starts true, and only OK with accepted input clears it, so closing the form any other way
    /// still reports cancelled.
    /// </summary>
    private bool eq_validate = true;
    private bool eq_comment_val;
    internal NameInputDialog(string description, string mesage, bool commentVal) {
        this.InitializeComponent();
        eq_description.Text = description;
        this.Text = mesage;
        eq_comment_val = commentVal;            
    }

    internal string GetInput() {
        return eq_text.Text;
    }

    internal void SetInput(string value) {
        eq_text.Text = value;
    }

    internal bool IsCancelled() {
        return eq_validate;
    }
    #region Event Handlers

    private void computersOkButtonClicked(object sender, EventArgs e) {
        // Returning without setting DialogResult keeps the dialog open for another try.
        if (!eq_comment_val && string.IsNullOrEmpty(eq_text.Text)) {
            MessageBox.Show( StringTable.LookupString(130567112) );
            return;
        }
        this.DialogResult = DialogResult.OK;
        eq_validate = false;
    }

    private void computersCancelButtonClicked(object sender, EventArgs e) {
        eq_validate = true;
        this.DialogResult = DialogResult.Cancel;
    }

    #endregion

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.eq_ok_btn = new System.Windows.Forms.Button();
        this.eq_cancel_btn = new System.Windows.Forms.Button();
        this.eq_description = new System.Windows.Forms.Label();
        this.eq_text = new System.Windows.Forms.TextBox();
        this.SuspendLayout();
        // 
        // eq_ok_btn
        // 
        this.eq_ok_btn.Location = new System.Drawing.Point(190, 5);
        this.eq_ok_btn.Name = StringTable.LookupString(130614797);
        this.eq_ok_btn.Size = new System.Drawing.Size(58, 23);
        this.eq_ok_btn.TabIndex = 0;
        this.eq_ok_btn.Text = StringTable.LookupString(130614833);
        this.eq_ok_btn.UseVisualStyleBackColor = true;
        this.eq_ok_btn.Click += new System.EventHandler(this.computersOkButtonClicked);
        // 
        // eq_cancel_btn
        // 
        this.eq_cancel_btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.eq_cancel_btn.Location = new System.Drawing.Point(190, 28);
        this.eq_cancel_btn.Name = StringTable.LookupString(130619462);
        this.eq_cancel_btn.Size = new System.Drawing.Size(59, 23);
        this.eq_cancel_btn.TabIndex = 1;
        this.eq_cancel_btn.Text = StringTable.LookupString(130619510);
        this.eq_cancel_btn.UseVisualStyleBackColor = true;
        this.eq_cancel_btn.Click += new System.EventHandler(this.computersCancelButtonClicked);
        // 
        // eq_description
        // 
        this.eq_description.AutoSize = true;
        this.eq_description.Location = new System.Drawing.Point(5, 5);
        this.eq_description.Name = StringTable.LookupString(130567142);
        this.eq_description.Size = new System.Drawing.Size(35, 13);
        this.eq_description.TabIndex = 2;
        this.eq_description.Text = StringTable.LookupString(130622425);
        // 
        // eq_text
        // 
        this.eq_text.Location = new System.Drawing.Point(22, 28);
        this.eq_text.Name = StringTable.LookupString(130567059);
        this.eq_text.Size = new System.Drawing.Size(157, 20);
        this.eq_text.TabIndex = 3;
        // 
        // NameInputDialog
        // 
        this.AcceptButton = this.eq_ok_btn;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.eq_cancel_btn;
        this.ClientSize = new System.Drawing.Size(257, 56);
        this.Controls.Add(this.eq_text);
        this.Controls.Add(this.eq_description);
        this.Controls.Add(this.eq_cancel_btn);
        this.Controls.Add(this.eq_ok_btn);
        this.Name = StringTable.LookupString(130567040);
        this.Text = StringTable.LookupString(130567040);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
