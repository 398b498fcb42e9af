/*
 * A modal dialog that gathers an output folder and three combo choices, which callers read through
 * getters once it has closed. The constructor may cut the exchange list down to one item depending
 * on ClientTag.ProductId. OK runs three checks in order: instrument against contract, then the
 * contract name, then the exchange name. The first failure writes to commentLabel and returns with
 * the dialog still open.
 */
using System;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Collects the output folder, exchange, instrument and contract category. It closes with OK only
/// when a folder is given and all three combo selections pass the checks in Button1_Click.
/// </summary>
internal sealed class SettingsForm2 : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button selectDirButton;
    private System.Windows.Forms.ComboBox exchangeComboBox;
    private System.Windows.Forms.ComboBox instrumentComboBox;
    private System.Windows.Forms.ComboBox contractComboBox;
    private System.Windows.Forms.TextBox destPathTextBox;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Label commentLabel;

    internal SettingsForm2()
    {
        InitializeComponent();
        // Product 83 keeps only ComboType1 and 84 only ComboType2; any other value leaves all
        // three items from InitializeComponent.
        if (ClientTag.ProductId == 83)
        {
            exchangeComboBox.Items.Clear();
            exchangeComboBox.Items.Add("ComboType1");
        }
        else if (ClientTag.ProductId == 84)
        {
            exchangeComboBox.Items.Clear();
            exchangeComboBox.Items.Add("ComboType2");
        }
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
        this.selectDirButton = new System.Windows.Forms.Button();
        this.exchangeComboBox = new System.Windows.Forms.ComboBox();
        this.instrumentComboBox = new System.Windows.Forms.ComboBox();
        this.contractComboBox = new System.Windows.Forms.ComboBox();
        this.destPathTextBox = new System.Windows.Forms.TextBox();
        this.label4 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.commentLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // selectDirButton
        // 
        this.selectDirButton.Location = new System.Drawing.Point(355, 4);
        this.selectDirButton.Name = "selectDirButton";
        this.selectDirButton.Size = new System.Drawing.Size(59, 23);
        this.selectDirButton.TabIndex = 30;
        this.selectDirButton.Text = "Select";
        this.selectDirButton.UseVisualStyleBackColor = true;
        this.selectDirButton.Click += new System.EventHandler(this.SelectDirButton_Click);
        // 
        // exchangeComboBox
        // 
        this.exchangeComboBox.FormattingEnabled = true;
        this.exchangeComboBox.Items.AddRange(new object[] {
        "ComboType1",
        "ComboType2",
        "ComboType3"});
        this.exchangeComboBox.Location = new System.Drawing.Point(99, 72);
        this.exchangeComboBox.Name = "exchangeComboBox";
        this.exchangeComboBox.Size = new System.Drawing.Size(78, 21);
        this.exchangeComboBox.TabIndex = 24;
        // 
        // instrumentComboBox
        // 
        this.instrumentComboBox.FormattingEnabled = true;
        this.instrumentComboBox.Items.AddRange(new object[] {
        "NIFTY",
        "BANKNIFTY",
        "M_NIFTY",
        "C_USDINR",
        "C_EURINR",
        "C_JPYINR"});
        this.instrumentComboBox.Location = new System.Drawing.Point(99, 48);
        this.instrumentComboBox.Name = "instrumentComboBox";
        this.instrumentComboBox.Size = new System.Drawing.Size(78, 21);
        this.instrumentComboBox.TabIndex = 25;
        // 
        // contractComboBox
        // 
        this.contractComboBox.FormattingEnabled = true;
        this.contractComboBox.Items.AddRange(new object[] {
        "FnO",
        "CDS",
        "Comm",
        "FnO100k",
        "Index"});
        this.contractComboBox.Location = new System.Drawing.Point(99, 26);
        this.contractComboBox.Name = "contractComboBox";
        this.contractComboBox.Size = new System.Drawing.Size(78, 21);
        this.contractComboBox.TabIndex = 23;
        this.contractComboBox.SelectedIndexChanged += new System.EventHandler(this.ContractComboBox_SelectedIndexChanged);
        // 
        // destPathTextBox
        // 
        this.destPathTextBox.Location = new System.Drawing.Point(99, 5);
        this.destPathTextBox.Name = "destPathTextBox";
        this.destPathTextBox.Size = new System.Drawing.Size(253, 20);
        this.destPathTextBox.TabIndex = 22;
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(4, 73);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(72, 13);
        this.label4.TabIndex = 19;
        this.label4.Text = "Exchange type";
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(3, 51);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(31, 13);
        this.label3.TabIndex = 18;
        this.label3.Text = "Index";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(3, 29);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(94, 13);
        this.label2.TabIndex = 21;
        this.label2.Text = "Contract Category";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(3, 8);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(47, 13);
        this.label1.TabIndex = 20;
        this.label1.Text = "Dest Dir";
        // 
        // okButton
        // 
        this.okButton.Location = new System.Drawing.Point(355, 33);
        this.okButton.Name = "okButton";
        this.okButton.Size = new System.Drawing.Size(59, 23);
        this.okButton.TabIndex = 32;
        this.okButton.Text = "&OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.Button1_Click);
        // 
        // cancelButton
        // 
        this.cancelButton.Location = new System.Drawing.Point(355, 62);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(59, 23);
        this.cancelButton.TabIndex = 32;
        this.cancelButton.Text = "Cancel";
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new System.EventHandler(this.Button2_Click);
        // 
        // commentLabel
        // 
        this.commentLabel.ForeColor = System.Drawing.Color.Red;
        this.commentLabel.Location = new System.Drawing.Point(184, 29);
        this.commentLabel.Name = "commentLabel";
        this.commentLabel.Size = new System.Drawing.Size(168, 57);
        this.commentLabel.TabIndex = 33;
        this.commentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // Dialog3
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(417, 98);
        this.Controls.Add(this.commentLabel);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.selectDirButton);
        this.Controls.Add(this.exchangeComboBox);
        this.Controls.Add(this.instrumentComboBox);
        this.Controls.Add(this.contractComboBox);
        this.Controls.Add(this.destPathTextBox);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label1);
        this.Name = "Dialog3";
        this.Text = "Select Download Config";
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    /// <summary>
    /// Returns the folder path as typed or chosen; Button1_Click only checks that it is non-empty,
    /// so a typed path is never checked for existence.
    /// </summary>
    internal string GetSymbolText()
    {
        return destPathTextBox.Text;
    }

    /// <summary>
    /// The getters read SelectedItem directly and throw when nothing is selected, so call them only
    /// after the dialog returned OK. This one reads the exchange combo, GetSelectedExchange reads
    /// the instrument combo and GetSelectedProduct reads the contract combo.
    /// </summary>
    internal string GetSelectedRegion()
    {
        return exchangeComboBox.SelectedItem.ToString();
    }

    internal string GetSelectedExchange()
    {
        return instrumentComboBox.SelectedItem.ToString();
    }

    internal string GetSelectedProduct()
    {
        return contractComboBox.SelectedItem.ToString();
    }


    private void Button1_Click(object sender, EventArgs e)
    {
        // A missing folder or selection shows a message and leaves the dialog open.
        if (string.IsNullOrEmpty(GetSymbolText()) || exchangeComboBox.SelectedItem == null ||
            instrumentComboBox.SelectedItem == null || contractComboBox.SelectedItem == null)
        {
            commentLabel.Text = MarketStrings.MissingInput;
            return;
        }
        bool inputOK = true;

        // The instrument is uppercased and matched exactly, while contracts are compared ignoring
        // case: NIFTY accepts Index, FnO or CDS; BANKNIFTY accepts Comm or FnO100K; the last four
        // cases accept only FnO.
        switch (instrumentComboBox.SelectedItem.ToString().ToUpper())
        {
            case MarketStrings.NIFTY:
                if (!(string.Compare(MarketStrings.Index, contractComboBox.SelectedItem.ToString(), true) == 0 ||
                  string.Compare(MarketStrings.FnO, contractComboBox.SelectedItem.ToString(), true) == 0 ||
                  string.Compare(MarketStrings.CDS, contractComboBox.SelectedItem.ToString(), true) == 0))
                {
                    commentLabel.Text = MarketStrings.InvalidInput;
                    inputOK = false;
                }
                break;

            case MarketStrings.BANKNIFTY:
                if (!(string.Compare(MarketStrings.Comm, contractComboBox.SelectedItem.ToString(), true) == 0 ||
                    string.Compare(MarketStrings.FnO100K, contractComboBox.SelectedItem.ToString(), true) == 0))
                {
                    commentLabel.Text = MarketStrings.InvalidInput;
                    inputOK = false;
                }
                break;

            case MarketStrings.M_NIFTY:
            case MarketStrings.C_USDINR:
            case MarketStrings.C_EURINR:
            case MarketStrings.C_JPYINR:
                if (!(string.Compare(MarketStrings.FnO, contractComboBox.SelectedItem.ToString(), true) == 0))
                {
                    commentLabel.Text = MarketStrings.InvalidInput;
                    inputOK = false;
                }
                break;
            default:
                inputOK = false;
                commentLabel.Text =(instrumentComboBox.SelectedItem.ToString()+ MarketStrings.NotRegistered);
                break;
        }

        if (!inputOK)
            return;

        // Second stage: the uppercased contract must equal one of the five listed constants
        // exactly, unlike the ignore-case comparisons above.
        string contr = contractComboBox.SelectedItem.ToString().ToUpper();
        switch (contr)
        {
            case MarketStrings.CDS:
            case MarketStrings.Comm:
            case MarketStrings.Index:
            case MarketStrings.FnO:
            case MarketStrings.FnO100K:
                break;
            default:
                inputOK = false;
                commentLabel.Text =contractComboBox.SelectedItem.ToString() + MarketStrings.IsWrong;
                break;
        }
        if (!inputOK)
            return;

        // Third stage: the uppercased exchange text must equal one of the three ComboType
        // constants.
        string exch = exchangeComboBox.SelectedItem.ToString().ToUpper();
        switch (exch)
        {
            case MarketStrings.ComboType1:
            case MarketStrings.ComboType2:
            case MarketStrings.ComboType3:
                break;
            default:
                inputOK = false;
                commentLabel.Text = exchangeComboBox.SelectedItem.ToString() + MarketStrings.IsWrong;
                break;
        }

        if (!inputOK)
            return;

        // On a modal form, setting DialogResult closes it and makes ShowDialog return this value.
        DialogResult = DialogResult.OK;
    }

    private void Button2_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    private void SelectDirButton_Click(object sender, EventArgs e)
    {
        FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
        folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Desktop;
        folderBrowserDialog1.Description = "Select output folder";

        // A cancelled browser leaves the box unchanged, and a chosen path that does not exist only
        // shows a message.
        if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
        {
            string path = folderBrowserDialog1.SelectedPath;
            if (Directory.Exists(path))
            {
                destPathTextBox.Text = path;
            }
            else
            {
                MessageBox.Show(path + " is not a valid directory");
            }
        }
    }


    private void ContractComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
}
