/*
 * Provides two small windows. TextViewerForm2 shows a fixed text from StringTable in a multiline
 * box that fills the window. PathSetupForm shows an install folder and a program path, lets the
 * user browse for either, and on its single button stores both through AccountProvider and sets a
 * flag there.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

sealed public class TextViewerForm2 : Form
{
    private System.ComponentModel.IContainer components = null;
    private TextBox mytxtbox;

    public TextViewerForm2()
    {
        InitializeComponent();
        
        // Puts the caret at the start with nothing selected, so the text does not appear
        // highlighted when the window opens.
        mytxtbox.Select(0, 0);
        
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.mytxtbox = new TextBox();
        this.SuspendLayout();
        // 
        // WINDOW_TB
        // 
        this.mytxtbox.BackColor = System.Drawing.SystemColors.Control;
        this.mytxtbox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.mytxtbox.Location = new System.Drawing.Point(0, 0);
        this.mytxtbox.Multiline = true;
        this.mytxtbox.Name = "WINDOW_TB";
        this.mytxtbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.mytxtbox.Size = new System.Drawing.Size(361, 60);
        this.mytxtbox.TabIndex = 0;
        this.mytxtbox.Text = StringTable.LookupString(130654356);
        // 
        // TextViewerForm2
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(361, 60);
        this.Controls.Add(this.mytxtbox);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name =StringTable.LookupString(130658185);
        this.Text = StringTable.LookupString(130658185);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}


internal sealed class PathSetupForm : Form
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label titlelabel;
    private System.Windows.Forms.Label notelabel;
    private System.Windows.Forms.Button browsefile;
    private System.Windows.Forms.Button browsefolder;
    private System.Windows.Forms.TextBox filepath;
    private System.Windows.Forms.Label filelabel;
    private System.Windows.Forms.TextBox folderpath;
    private System.Windows.Forms.Label folderlabel;
    private System.Windows.Forms.Button okbutton;

    internal PathSetupForm()
    {
        InitializeComponent();
        // The boxes start from the detected folder and path, and the user can edit them by hand
        // before saving.
        string folder = AppPaths.GetInstallFolder();
        string file = ProcessLauncher.FindInstallPath();

        folderpath.Text = folder;
        filepath.Text = file;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        this.titlelabel = new System.Windows.Forms.Label();
        this.notelabel = new System.Windows.Forms.Label();
        this.browsefile = new System.Windows.Forms.Button();
        this.browsefolder = new System.Windows.Forms.Button();
        this.filepath = new System.Windows.Forms.TextBox();
        this.filelabel = new System.Windows.Forms.Label();
        this.folderpath = new System.Windows.Forms.TextBox();
        this.folderlabel = new System.Windows.Forms.Label();
        this.okbutton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // titlelabel
        // 
        this.titlelabel.AutoSize = true;
        this.titlelabel.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.titlelabel.Location = new System.Drawing.Point(109, 4);
        this.titlelabel.Name = StringTable.LookupString(130622425);
        this.titlelabel.Size = new System.Drawing.Size(190, 25);
        this.titlelabel.TabIndex = 2;
        this.titlelabel.Text = StringTable.LookupString(130636918);
        // 
        // notelabel
        // 
        this.notelabel.ForeColor = System.Drawing.Color.Red;
        this.notelabel.Location = new System.Drawing.Point(19, 119);
        this.notelabel.Name = StringTable.LookupString(130615258);
        this.notelabel.Size = new System.Drawing.Size(370, 77);
        this.notelabel.TabIndex = 4;
        this.notelabel.Text = StringTable.LookupString(130637725);
        // 
        // browsefile
        // 
        this.browsefile.Location = new System.Drawing.Point(342, 78);
        this.browsefile.Name = StringTable.LookupString(130637197);
        this.browsefile.Size = new System.Drawing.Size(60, 23);
        this.browsefile.TabIndex = 9;
        this.browsefile.Text = StringTable.LookupString(130640135);
        this.browsefile.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.browsefile.UseVisualStyleBackColor = true;
        this.browsefile.Click += new System.EventHandler(this.browsefile_Click);
        // 
        // browsefolder
        // 
        this.browsefolder.Location = new System.Drawing.Point(342, 56);
        this.browsefolder.Name = StringTable.LookupString(130637242);
        this.browsefolder.Size = new System.Drawing.Size(60, 22);
        this.browsefolder.TabIndex = 10;
        this.browsefolder.Text = StringTable.LookupString(130640135);
        this.browsefolder.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.browsefolder.UseVisualStyleBackColor = true;
        this.browsefolder.Click += new System.EventHandler(this.browsefolder_Click);
        // 
        // filepath
        // 
        this.filepath.Location = new System.Drawing.Point(110, 79);
        this.filepath.Name = StringTable.LookupString(130637139);
        this.filepath.Size = new System.Drawing.Size(226, 20);
        this.filepath.TabIndex = 8;
        // 
        // filelabel
        // 
        this.filelabel.AutoSize = true;
        this.filelabel.Location = new System.Drawing.Point(2, 81);
        this.filelabel.Name = StringTable.LookupString(130640515);
        this.filelabel.Size = new System.Drawing.Size(82, 13);
        this.filelabel.TabIndex = 5;
        this.filelabel.Text = StringTable.LookupString(130637128);
        // 
        // folderpath
        // 
        this.folderpath.Location = new System.Drawing.Point(110, 58);
        this.folderpath.Name = StringTable.LookupString(130637158);
        this.folderpath.Size = new System.Drawing.Size(226, 20);
        this.folderpath.TabIndex = 7;
        // 
        // folderlabel
        // 
        this.folderlabel.AutoSize = true;
        this.folderlabel.Location = new System.Drawing.Point(2, 60);
        this.folderlabel.Name = StringTable.LookupString(130615198);
        this.folderlabel.Size = new System.Drawing.Size(103, 13);
        this.folderlabel.TabIndex = 6;
        this.folderlabel.Text = StringTable.LookupString(130637630);
        // 
        // okbutton
        // 
        this.okbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.okbutton.Location = new System.Drawing.Point(170, 251);
        this.okbutton.Name = StringTable.LookupString(130637102);
        this.okbutton.Size = new System.Drawing.Size(75, 23);
        this.okbutton.TabIndex = 3;
        this.okbutton.Text = StringTable.LookupString(130614833);
        this.okbutton.UseVisualStyleBackColor = true;
        this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
        // 
        // PathSetupForm
        // 
        this.AcceptButton = this.okbutton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(255, 192, 255);
        this.CancelButton = this.okbutton;
        this.ClientSize = new System.Drawing.Size(412, 275);
        this.Controls.Add(this.browsefile);
        this.Controls.Add(this.browsefolder);
        this.Controls.Add(this.filepath);
        this.Controls.Add(this.filelabel);
        this.Controls.Add(this.folderpath);
        this.Controls.Add(this.folderlabel);
        this.Controls.Add(this.notelabel);
        this.Controls.Add(this.okbutton);
        this.Controls.Add(this.titlelabel);
        this.Name = StringTable.LookupString(130633937);
        this.Text = StringTable.LookupString(130636918);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    /// <summary>
    /// The button is both AcceptButton and CancelButton, so Enter and Escape both click it and run
    /// this save. The result is then OK rather than the designer's Cancel.
    /// </summary>
    private void okbutton_Click(object sender, EventArgs e)
    {
        AccountProvider.SaveTokenPairAlt(filepath.Text);
        AccountProvider.SaveTokenPair(folderpath.Text);
        AccountProvider.SetFlagK(true);
        DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Folders are chosen through a file dialog: the user picks an existing file and only its
    /// directory is kept.
    /// </summary>
    private void browsefolder_Click(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = StringTable.LookupString(130637499);
        dialog.InitialDirectory = StringTable.LookupString(130637414);
        dialog.Title = StringTable.LookupString(130637416);
        dialog.CheckFileExists = true;
        dialog.Multiselect = false;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            string path = dialog.FileName;
            path = Path.GetDirectoryName(path);
            folderpath.Text = path;
        }
    }

    private void browsefile_Click(object sender, EventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = StringTable.LookupString(130637372);
        dialog.InitialDirectory = StringTable.LookupString(130637414);
        dialog.Title = StringTable.LookupString(130637812);
        dialog.CheckFileExists = true;
        dialog.Multiselect = false;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // The full file path is kept as chosen.
            string path = dialog.FileName;
            filepath.Text = path;
        }
    }
}
