/*
 * Shows a single value in a centered, pink text box inside a small fixed tool window that stays
 * above other windows. Its one button closes the window by setting DialogResult to OK. Alternate
 * mode swaps in a different title and button caption after the designer values are applied.
 */
using System;
using System.Windows.Forms;

public sealed class CodeDisplayForm : System.Windows.Forms.Form
{
    public CodeDisplayForm(string value, bool alternateMode, string context) {

        this.context = context;
        InitializeComponent();
        // A null context is stored as an empty string, so the field is never null once
        // construction finishes.
        if (this.context == null)
            this.context = string.Empty;
        if (alternateMode) {
            Text = StringTable.LookupString(130665553);
            closeButton.Text = StringTable.LookupString(130671493);
            }
        valueTextBox.Text = value;
        TopMost = true;
        TopLevel = true;

    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
        }

    private void InitializeComponent() {
        headerLabel = new System.Windows.Forms.Label();
        valueTextBox = new System.Windows.Forms.TextBox();
        closeButton = new System.Windows.Forms.Button();
        SuspendLayout();
        headerLabel.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        headerLabel.Location = new System.Drawing.Point(5, 5);
        headerLabel.Name = StringTable.LookupString(130665588);
        headerLabel.Size = new System.Drawing.Size(275, 42);
        headerLabel.TabIndex = 1;
        headerLabel.Text = StringTable.LookupString(130665571);
        headerLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        valueTextBox.BackColor = System.Drawing.Color.LightPink;
        valueTextBox.Location = new System.Drawing.Point(40, 50);
        valueTextBox.Name = StringTable.LookupString(130658092);
        valueTextBox.Size = new System.Drawing.Size(209, 20);
        valueTextBox.TabIndex = 3;
        valueTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        closeButton.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        closeButton.Location = new System.Drawing.Point(95, 75);
        closeButton.Name = StringTable.LookupString(130665945);
        closeButton.Size = new System.Drawing.Size(110, 23);
        closeButton.TabIndex = 0;
        closeButton.Text = StringTable.LookupString(130614833);
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += new System.EventHandler(CloseButton_Click);
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(292, 105);
        Controls.Add(valueTextBox);
        Controls.Add(headerLabel);
        Controls.Add(closeButton);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Name = StringTable.LookupString(130665934);
        Text = StringTable.LookupString(130658126);
        ResumeLayout(false);
        PerformLayout();
        }

    private void CloseButton_Click(object sender, System.EventArgs e) { DialogResult = System.Windows.Forms.DialogResult.OK; }

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label headerLabel;
    private System.Windows.Forms.TextBox valueTextBox;
    private System.Windows.Forms.Button closeButton;
    private string context;
    }
