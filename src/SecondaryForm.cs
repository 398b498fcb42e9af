/*
 * Plain form built on FormBase. InitializeComponent gives it font-based scaling and a 484 by 299
 * size, and Dispose releases its component container, if any, before disposing the base form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class SecondaryForm : FormBase
{
    private System.ComponentModel.IContainer components;
    public SecondaryForm()
    {
        this.InitializeComponent();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // SecondaryForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = StringTable.LookupString(130615770);
        this.Size = new System.Drawing.Size(484, 299);
        this.ResumeLayout(false);
    }
}
