#region using...

using System.Drawing;
using System.Windows.Forms;

#endregion

sealed partial class DetailsForm : Form
{
  PageInfo supportPage;
  PageInfo versionsPage;
  PageInfo productsPage;
  Transmitter transmitter;
  SubmissionControl submissionControl;

  System.ComponentModel.IContainer components = null;
  Panel panel1;
  Panel panel2;
  WebBrowser webBrowser1;
  LinkLabel linkInfo;
  LinkLabel linkProducts;
  LinkLabel linkDownloadfiles;
  LinkLabel linkVersions;
  LinkLabel linkSupport;
  TextBox txtProgram;
  TextBox txtVersion;
  Label label1;
  Label label2;
  LinkLabel linkMarketing;

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  #region Windows Form Designer generated...

  void InitializeComponent()
  {
    this.panel1 = new Panel();
    this.label1 = new Label();
    this.label2 = new Label();
    this.txtProgram = new TextBox();
    this.txtVersion = new TextBox();
    this.linkInfo = new LinkLabel();
    this.linkProducts = new LinkLabel();
    this.linkDownloadfiles = new LinkLabel();
    this.linkVersions = new LinkLabel();
    this.linkSupport = new LinkLabel();
    this.panel2 = new Panel();
    this.webBrowser1 = new WebBrowser();
    this.linkMarketing = new LinkLabel();
    this.panel1.SuspendLayout();
    this.panel2.SuspendLayout();
    this.SuspendLayout();
    //
    // panel1
    //
    this.panel1.BackColor = System.Drawing.SystemColors.Control;
    this.panel1.Controls.Add(this.label1);
    this.panel1.Controls.Add(this.label2);
    this.panel1.Controls.Add(this.txtProgram);
    this.panel1.Controls.Add(this.txtVersion);
    this.panel1.Controls.Add(this.linkInfo);
    this.panel1.Controls.Add(this.linkProducts);
    this.panel1.Controls.Add(this.linkMarketing);
    this.panel1.Controls.Add(this.linkDownloadfiles);
    this.panel1.Controls.Add(this.linkVersions);
    this.panel1.Controls.Add(this.linkSupport);
    this.panel1.Dock = DockStyle.Top;
    this.panel1.Location = new Point(0, 0);
    this.panel1.Name = "panel1";
    this.panel1.Size = new Size(647, 44);
    this.panel1.TabIndex = 0;
    //
    // label1
    //
    this.label1.AutoSize = true;
    this.label1.Location = new Point(446, 7);
    this.label1.Name = "label1";
    this.label1.Size = new Size(32, 13);
    this.label1.TabIndex = 2;
    this.label1.Text = "Copy:";
    //
    // label2
    //
    this.label2.AutoSize = true;
    this.label2.Location = new Point(446, 26);
    this.label2.Name = "label2";
    this.label2.Size = new Size(32, 13);
    this.label2.TabIndex = 2;
    this.label2.Text = "Copy:";
    //
    // txtProgram
    //
    this.txtProgram.BackColor = System.Drawing.SystemColors.Control;
    this.txtProgram.Font = new System.Drawing.Font("Arial", 7.5F, FontStyle.Regular, GraphicsUnit.Point, 0);
    this.txtProgram.ForeColor = Color.Green;
    this.txtProgram.Location = new Point(489, 22);
    this.txtProgram.Name = "txtProgram";
    this.txtProgram.Size = new Size(142, 19);
    this.txtProgram.TabIndex = 1;
    //
    // txtVersion
    //
    this.txtVersion.AcceptsReturn = true;
    this.txtVersion.BackColor = System.Drawing.SystemColors.Control;
    this.txtVersion.Font = new System.Drawing.Font("Arial", 7.5F, FontStyle.Regular, GraphicsUnit.Point, 0);
    this.txtVersion.ForeColor = Color.Green;
    this.txtVersion.Location = new Point(489, 2);
    this.txtVersion.Name = "txtVersion";
    this.txtVersion.Size = new Size(142, 19);
    this.txtVersion.TabIndex = 1;
    //
    // linkInfo
    //
    this.linkInfo.AutoSize = true;
    this.linkInfo.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    this.linkInfo.Location = new Point(388, 13);
    this.linkInfo.Name = "linkInfo";
    this.linkInfo.Size = new Size(39, 15);
    this.linkInfo.TabIndex = 0;
    this.linkInfo.TabStop = true;
    this.linkInfo.Text = "Back";
    this.linkInfo.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkInfo_LinkClicked);
    //
    // linkProducts
    //
    this.linkProducts.AutoSize = true;
    this.linkProducts.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    this.linkProducts.Location = new Point(174, 13);
    this.linkProducts.Name = "linkProducts";
    this.linkProducts.Size = new Size(65, 15);
    this.linkProducts.TabIndex = 0;
    this.linkProducts.TabStop = true;
    this.linkProducts.Text = "Tick History";
    this.linkProducts.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkProducts_LinkClicked);
    //
    // linkDownloadfiles
    //
    this.linkDownloadfiles.AutoSize = true;
    this.linkDownloadfiles.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    this.linkDownloadfiles.Location = new Point(330, 13);
    this.linkDownloadfiles.Name = "linkDownloadfiles";
    this.linkDownloadfiles.Size = new Size(33, 15);
    this.linkDownloadfiles.TabIndex = 0;
    this.linkDownloadfiles.TabStop = true;
    this.linkDownloadfiles.Text = "Help";
    this.linkDownloadfiles.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkDownloadfiles_LinkClicked);
    //
    // linkVersions
    //
    this.linkVersions.AutoSize = true;
    this.linkVersions.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    this.linkVersions.Location = new Point(74, 13);
    this.linkVersions.Name = "linkVersions";
    this.linkVersions.Size = new Size(75, 15);
    this.linkVersions.TabIndex = 0;
    this.linkVersions.TabStop = true;
    this.linkVersions.Text = "Chart History";
    this.linkVersions.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkVersions_LinkClicked);
    //
    // linkSupport
    //
    this.linkSupport.AutoSize = true;
    this.linkSupport.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    this.linkSupport.Location = new Point(12, 13);
    this.linkSupport.Name = "linkSupport";
    this.linkSupport.Size = new Size(37, 15);
    this.linkSupport.TabIndex = 0;
    this.linkSupport.TabStop = true;
    this.linkSupport.Text = "Support";
    this.linkSupport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkSupport_LinkClicked);
    //
    // panel2
    //
    this.panel2.Controls.Add(this.webBrowser1);
    this.panel2.Dock = DockStyle.Fill;
    this.panel2.Location = new Point(0, 44);
    this.panel2.Name = "panel2";
    this.panel2.Size = new Size(647, 448);
    this.panel2.TabIndex = 1;
    //
    // webBrowser1
    //
    this.webBrowser1.Dock = DockStyle.Fill;
    this.webBrowser1.Location = new Point(0, 0);
    this.webBrowser1.MinimumSize = new Size(20, 20);
    this.webBrowser1.Name = "webBrowser1";
    this.webBrowser1.Size = new Size(647, 448);
    this.webBrowser1.TabIndex = 0;
    //
    // linkMarketing
    //
    this.linkMarketing.AutoSize = true;
    this.linkMarketing.Font = new System.Drawing.Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    this.linkMarketing.Location = new Point(264, 13);
    this.linkMarketing.Name = "linkMarketing";
    this.linkMarketing.Size = new Size(41, 15);
    this.linkMarketing.TabIndex = 0;
    this.linkMarketing.TabStop = true;
    this.linkMarketing.Text = "News";
    this.linkMarketing.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkMarketing_LinkClicked);
    //
    // DetailsForm
    //
    this.AutoScaleDimensions = new SizeF(6F, 13F);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(647, 492);
    this.Controls.Add(this.panel2);
    this.Controls.Add(this.panel1);
    this.Font = new System.Drawing.Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
    this.FormBorderStyle = FormBorderStyle.FixedSingle;
    this.Name = "pw";
    this.Text = "Help Contents";
    this.panel1.ResumeLayout(false);
    this.panel1.PerformLayout();
    this.panel2.ResumeLayout(false);
    this.ResumeLayout(false);

  }

  #endregion

}
