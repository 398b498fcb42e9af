/*
 * A top-level window whose only child is a MainTabsControl docked to fill it. Dispose releases the
 * designer components container before the base form's own cleanup.
 */
using System.Windows.Forms;

public sealed class MainForm : System.Windows.Forms.Form
{
    private System.ComponentModel.IContainer components;
    private MainTabsControl mainTabsControl;

    public MainForm()
    {
        InitializeComponent();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
        this.mainTabsControl = new MainTabsControl();
        this.SuspendLayout();
        // 
        // mainTabsControl
        // 
        this.mainTabsControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.mainTabsControl.Location = new System.Drawing.Point(0, 0);
        this.mainTabsControl.MinimumSize = new System.Drawing.Size(630, 450);
        this.mainTabsControl.Name = StringTable.LookupString(130645583);
        this.mainTabsControl.Size = new System.Drawing.Size(630, 450);
        this.mainTabsControl.TabIndex = 0;
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(629, 436);
        this.Controls.Add(this.mainTabsControl);
        this.MinimumSize = new System.Drawing.Size(645, 38);
        this.Name = StringTable.LookupString(130645628);
        this.Text = StringTable.LookupString(130645608);
        this.ResumeLayout(false);
    }
    #endregion
}
