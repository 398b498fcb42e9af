using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class ListPickerForm : Form
{
    private IContainer components;
    private Button okButton;
    private Button cancelButton;
    private Label promptLabel;
    private ListBox itemsListBox;

    public ListPickerForm()
    {
        InitializeComponent();
        string[] paths = AppPaths.GetInstallPaths();
        if (paths == null || paths.Length == 0)
        {
            return;
        }
        foreach (string path in paths)
        {
            itemsListBox.Items.Add(path);
        }
        itemsListBox.SelectedIndexChanged += new EventHandler(ItemsListBox_SelectedIndexChanged);
    }

    private void ItemsListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        okButton.Enabled = itemsListBox.SelectedItem != null;
    }

    internal string GetSelectedItem()
    {
        string selected = null;
        if (itemsListBox.SelectedItem != null)
        {
            selected = itemsListBox.SelectedItem.ToString();
        }
        return selected;
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        okButton = new Button();
        cancelButton = new Button();
        promptLabel = new Label();
        itemsListBox = new ListBox();
        this.SuspendLayout();
        okButton.Location = new Point(19, 215);
        okButton.Name = StringTable.LookupString(130614797);
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 0;
        okButton.Text = StringTable.LookupString(130614833);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += new EventHandler(OkButton_Click);
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(125, 215);
        cancelButton.Name = StringTable.LookupString(130619462);
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 0;
        cancelButton.Text = StringTable.LookupString(130619510);
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += new EventHandler(CancelButton_Click);
        promptLabel.AutoSize = true;
        promptLabel.Location = new Point(12, 7);
        promptLabel.Name = StringTable.LookupString(130622425);
        promptLabel.Size = new Size(124, 13);
        promptLabel.TabIndex = 1;
        promptLabel.Text = StringTable.LookupString(130636944);
        itemsListBox.FormattingEnabled = true;
        itemsListBox.Location = new Point(12, 26);
        itemsListBox.Name = StringTable.LookupString(130636982);
        itemsListBox.Size = new Size(384, 186);
        itemsListBox.TabIndex = 2;
        AcceptButton = okButton;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(408, 241);
        this.Controls.Add(itemsListBox);
        this.Controls.Add(promptLabel);
        this.Controls.Add(cancelButton);
        this.Controls.Add(okButton);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        this.Name = StringTable.LookupString(130636967);
        this.Text = StringTable.LookupString(130636888);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
