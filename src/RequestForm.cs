/*
 * Collects a user's request details in a WinForms dialog, checks them, fills them into a template
 * string and posts the result to a server. The constructor seeds the text boxes and segment check
 * boxes from the caller's values and flag set, then ApplyProductLayout shows or hides controls by
 * ClientTag.ProductId. On submit, ValidateInput and GetSelectedSegments read the controls.
 * PostRequest then Base64-encodes the filled template and posts it to a URL built from the server
 * address, the product id and an MD5 hex of a length-based number. The submitted flag and
 * CheckedCount are state shared across the event handlers.
 */
using System;
using System.Windows.Forms;

public sealed class RequestForm : System.Windows.Forms.Form
{
    internal RequestForm(string user, string contact, EntryKind kind, string url) {

        serverUrl = url;
        InitializeComponent();
        // Replaces the designer's resource text for the notice with a product-specific string from
        // GetNoticeText.
        noticeLabel.Text = GetNoticeText();
        userTextBox.Text = user;
        contactTextBox.Text = contact;
        entryKind = kind;
        // Each flag set in kind checks a box, and checking a box runs
        // SegmentCheckBox_CheckedChanged, so these lines also raise CheckedCount. A third box
        // checked here is unchecked again with the limit message.
        if ((kind & EntryKind.Yahoo) == EntryKind.Yahoo)
            equityCheckBox.Checked = true;
        if ((kind & EntryKind.CurrencyDer) == EntryKind.CurrencyDer)
            currencyCheckBox.Checked = true;
        if ((kind & EntryKind.Equity) == EntryKind.Equity)
            equityCheckBox.Checked = true;
        if ((kind & EntryKind.Forex) == EntryKind.Forex)
            forexCheckBox.Checked = true;
        if ((kind & EntryKind.MCXDirect) == EntryKind.MCXDirect)
            mcxCheckBox.Checked = true;
        if ((kind & EntryKind.FnODirect) == EntryKind.FnODirect)
            fnoCheckBox.Checked = true;
        if ((kind & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect)
            ncdexCheckBox.Checked = true;
        if ((kind & EntryKind.EOD) == EntryKind.EOD)
            eodCheckBox.Checked = true;
        // The product list holds one item and is disabled, so index 0 is the only choice.
        productComboBox.SelectedIndex = 0;
        // Runs after the boxes are checked, so a box hidden here for the current product may still
        // be checked and still count toward the segments string.
        ApplyProductLayout();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequestForm));
        this.userLabel = new System.Windows.Forms.Label();
        this.userTextBox = new System.Windows.Forms.TextBox();
        this.equityCheckBox = new System.Windows.Forms.CheckBox();
        this.mcxCheckBox = new System.Windows.Forms.CheckBox();
        this.fnoCheckBox = new System.Windows.Forms.CheckBox();
        this.ncdexCheckBox = new System.Windows.Forms.CheckBox();
        this.modeLabel = new System.Windows.Forms.Label();
        this.modeComboBox = new System.Windows.Forms.ComboBox();
        this.referenceLabel = new System.Windows.Forms.Label();
        this.referenceTextBox = new System.Windows.Forms.TextBox();
        this.modeValueTextBox = new System.Windows.Forms.TextBox();
        this.modeValueLabel = new System.Windows.Forms.Label();
        this.detail1Label = new System.Windows.Forms.Label();
        this.detail1TextBox = new System.Windows.Forms.TextBox();
        this.productLabel = new System.Windows.Forms.Label();
        this.productComboBox = new System.Windows.Forms.ComboBox();
        this.contactLabel = new System.Windows.Forms.Label();
        this.contactTextBox = new System.Windows.Forms.TextBox();
        this.submitButton = new System.Windows.Forms.Button();
        this.statusLabel = new System.Windows.Forms.Label();
        this.remarksTextBox = new System.Windows.Forms.TextBox();
        this.remarksLabel = new System.Windows.Forms.Label();
        this.detail2Label = new System.Windows.Forms.Label();
        this.detail2TextBox = new System.Windows.Forms.TextBox();
        this.detail3Label = new System.Windows.Forms.Label();
        this.detail3TextBox = new System.Windows.Forms.TextBox();
        this.currencyCheckBox = new System.Windows.Forms.CheckBox();
        this.termsLinkLabel = new System.Windows.Forms.LinkLabel();
        this.termsCheckBox = new System.Windows.Forms.CheckBox();
        this.eodCheckBox = new System.Windows.Forms.CheckBox();
        this.exchangeComboBox = new System.Windows.Forms.ComboBox();
        this.forexCheckBox = new System.Windows.Forms.CheckBox();
        this.segmentGroupBox = new System.Windows.Forms.GroupBox();
        this.segmentLabel = new System.Windows.Forms.Label();
        this.noticeGroupBox = new System.Windows.Forms.GroupBox();
        this.noticeLabel = new System.Windows.Forms.Label();
        this.segmentGroupBox.SuspendLayout();
        this.noticeGroupBox.SuspendLayout();
        this.SuspendLayout();
        this.userLabel.AutoSize = true;
        this.userLabel.Location = new System.Drawing.Point(17, 212);
        this.userLabel.Name = StringTable.LookupString(130622425);
        this.userLabel.Size = new System.Drawing.Size(32, 13);
        this.userLabel.TabIndex = 0;
        this.userLabel.Text = StringTable.LookupString(130654019);
        this.userTextBox.BackColor = System.Drawing.SystemColors.MenuBar;
        this.userTextBox.Location = new System.Drawing.Point(114, 210);
        this.userTextBox.Name = StringTable.LookupString(130654068);
        this.userTextBox.Size = new System.Drawing.Size(150, 20);
        this.userTextBox.TabIndex = 9;
        this.equityCheckBox.AutoSize = true;
        this.equityCheckBox.Location = new System.Drawing.Point(34, 15);
        this.equityCheckBox.Name = StringTable.LookupString(130651077);
        this.equityCheckBox.Size = new System.Drawing.Size(55, 17);
        this.equityCheckBox.TabIndex = 2;
        this.equityCheckBox.Text = StringTable.LookupString(130621552);
        this.equityCheckBox.UseVisualStyleBackColor = true;
        this.equityCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.mcxCheckBox.AutoSize = true;
        this.mcxCheckBox.Location = new System.Drawing.Point(132, 15);
        this.mcxCheckBox.Name = StringTable.LookupString(130650664);
        this.mcxCheckBox.Size = new System.Drawing.Size(77, 17);
        this.mcxCheckBox.TabIndex = 2;
        this.mcxCheckBox.Text = StringTable.LookupString(130621848);
        this.mcxCheckBox.UseVisualStyleBackColor = true;
        this.mcxCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.fnoCheckBox.AutoSize = true;
        this.fnoCheckBox.Location = new System.Drawing.Point(34, 34);
        this.fnoCheckBox.Name = StringTable.LookupString(130650661);
        this.fnoCheckBox.Size = new System.Drawing.Size(98, 17);
        this.fnoCheckBox.TabIndex = 2;
        this.fnoCheckBox.Text = StringTable.LookupString(130621893);
        this.fnoCheckBox.UseVisualStyleBackColor = true;
        this.fnoCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.ncdexCheckBox.AutoSize = true;
        this.ncdexCheckBox.Location = new System.Drawing.Point(132, 34);
        this.ncdexCheckBox.Name = StringTable.LookupString(130650628);
        this.ncdexCheckBox.Size = new System.Drawing.Size(76, 17);
        this.ncdexCheckBox.TabIndex = 2;
        this.ncdexCheckBox.Text = StringTable.LookupString(130650677);
        this.ncdexCheckBox.UseVisualStyleBackColor = true;
        this.ncdexCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.modeLabel.AutoSize = true;
        this.modeLabel.Location = new System.Drawing.Point(17, 318);
        this.modeLabel.Name = StringTable.LookupString(130640515);
        this.modeLabel.Size = new System.Drawing.Size(78, 13);
        this.modeLabel.TabIndex = 0;
        this.modeLabel.Text = StringTable.LookupString(130671387);
        this.modeComboBox.FormattingEnabled = true;
        this.modeComboBox.Items.AddRange(new object[] {
            StringTable.LookupString(130671412),
            StringTable.LookupString(130671398),
            StringTable.LookupString(130671829)});
        this.modeComboBox.Location = new System.Drawing.Point(114, 315);
        this.modeComboBox.Name = StringTable.LookupString(130671814);
        this.modeComboBox.Size = new System.Drawing.Size(150, 21);
        this.modeComboBox.TabIndex = 2;
        this.modeComboBox.SelectedIndexChanged += new System.EventHandler(ModeComboBox_SelectedIndexChanged);
        this.referenceLabel.AutoSize = true;
        this.referenceLabel.Location = new System.Drawing.Point(272, 292);
        this.referenceLabel.Name = StringTable.LookupString(130636773);
        this.referenceLabel.Size = new System.Drawing.Size(70, 13);
        this.referenceLabel.TabIndex = 0;
        this.referenceLabel.Text = StringTable.LookupString(130671871);
        this.referenceTextBox.Enabled = false;
        this.referenceTextBox.Location = new System.Drawing.Point(386, 291);
        this.referenceTextBox.Name = StringTable.LookupString(130671848);
        this.referenceTextBox.Size = new System.Drawing.Size(150, 20);
        this.referenceTextBox.TabIndex = 1;
        this.referenceTextBox.Text = StringTable.LookupString(130677606);
        this.modeValueTextBox.Location = new System.Drawing.Point(386, 317);
        this.modeValueTextBox.Name = StringTable.LookupString(130671768);
        this.modeValueTextBox.Size = new System.Drawing.Size(150, 20);
        this.modeValueTextBox.TabIndex = 3;
        this.modeValueLabel.AutoSize = true;
        this.modeValueLabel.Location = new System.Drawing.Point(272, 318);
        this.modeValueLabel.Name = StringTable.LookupString(130671793);
        this.modeValueLabel.Size = new System.Drawing.Size(75, 13);
        this.modeValueLabel.TabIndex = 4;
        this.modeValueLabel.Text = StringTable.LookupString(130671790);
        this.detail1Label.AutoSize = true;
        this.detail1Label.Location = new System.Drawing.Point(17, 340);
        this.detail1Label.Name = StringTable.LookupString(130658239);
        this.detail1Label.Size = new System.Drawing.Size(88, 13);
        this.detail1Label.TabIndex = 6;
        this.detail1Label.Text = StringTable.LookupString(130671685);
        this.detail1TextBox.Location = new System.Drawing.Point(114, 339);
        this.detail1TextBox.Name = StringTable.LookupString(130671728);
        this.detail1TextBox.Size = new System.Drawing.Size(150, 20);
        this.detail1TextBox.TabIndex = 4;
        this.productLabel.AutoSize = true;
        this.productLabel.Location = new System.Drawing.Point(17, 292);
        this.productLabel.Name = StringTable.LookupString(130636776);
        this.productLabel.Size = new System.Drawing.Size(47, 13);
        this.productLabel.TabIndex = 0;
        this.productLabel.Text = StringTable.LookupString(130650549);
        this.productComboBox.Enabled = false;
        this.productComboBox.FormattingEnabled = true;
        this.productComboBox.Items.AddRange(new object[] {
            StringTable.LookupString(130677527)});
        this.productComboBox.Location = new System.Drawing.Point(113, 291);
        this.productComboBox.Name = StringTable.LookupString(130671649);
        this.productComboBox.Size = new System.Drawing.Size(151, 21);
        this.productComboBox.TabIndex = 0;
        this.contactLabel.AutoSize = true;
        this.contactLabel.Location = new System.Drawing.Point(272, 211);
        this.contactLabel.Name = StringTable.LookupString(130615258);
        this.contactLabel.Size = new System.Drawing.Size(32, 13);
        this.contactLabel.TabIndex = 0;
        this.contactLabel.Text = StringTable.LookupString(130650183);
        this.contactTextBox.Location = new System.Drawing.Point(385, 209);
        this.contactTextBox.Name = StringTable.LookupString(130671241);
        this.contactTextBox.Size = new System.Drawing.Size(151, 20);
        this.contactTextBox.TabIndex = 10;
        this.contactTextBox.TextChanged += new System.EventHandler(ContactTextBox_TextChanged);
        this.submitButton.Location = new System.Drawing.Point(20, 488);
        this.submitButton.Name = StringTable.LookupString(130671216);
        this.submitButton.Size = new System.Drawing.Size(110, 23);
        this.submitButton.TabIndex = 8;
        this.submitButton.Text = StringTable.LookupString(130650298);
        this.submitButton.UseVisualStyleBackColor = true;
        this.submitButton.Click += new System.EventHandler(SubmitButton_Click);
        this.statusLabel.ForeColor = System.Drawing.Color.Red;
        this.statusLabel.Location = new System.Drawing.Point(136, 486);
        this.statusLabel.Name = StringTable.LookupString(130671200);
        this.statusLabel.Size = new System.Drawing.Size(401, 28);
        this.statusLabel.TabIndex = 6;
        this.statusLabel.Text = StringTable.LookupString(130650219);
        this.remarksTextBox.Location = new System.Drawing.Point(113, 389);
        this.remarksTextBox.Multiline = true;
        this.remarksTextBox.Name = StringTable.LookupString(130672094);
        this.remarksTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.remarksTextBox.Size = new System.Drawing.Size(351, 65);
        this.remarksTextBox.TabIndex = 7;
        this.remarksLabel.AutoSize = true;
        this.remarksLabel.Location = new System.Drawing.Point(17, 406);
        this.remarksLabel.Name = StringTable.LookupString(130636400);
        this.remarksLabel.Size = new System.Drawing.Size(49, 13);
        this.remarksLabel.TabIndex = 10;
        this.remarksLabel.Text = StringTable.LookupString(130650245);
        this.detail2Label.AutoSize = true;
        this.detail2Label.Location = new System.Drawing.Point(272, 340);
        this.detail2Label.Name = StringTable.LookupString(130636767);
        this.detail2Label.Size = new System.Drawing.Size(91, 13);
        this.detail2Label.TabIndex = 6;
        this.detail2Label.Text = StringTable.LookupString(130672073);
        this.detail2TextBox.Location = new System.Drawing.Point(386, 339);
        this.detail2TextBox.Name = StringTable.LookupString(130672103);
        this.detail2TextBox.Size = new System.Drawing.Size(151, 20);
        this.detail2TextBox.TabIndex = 5;
        this.detail3Label.AutoSize = true;
        this.detail3Label.Location = new System.Drawing.Point(16, 363);
        this.detail3Label.Name = StringTable.LookupString(130672029);
        this.detail3Label.Size = new System.Drawing.Size(84, 13);
        this.detail3Label.TabIndex = 6;
        this.detail3Label.Text = StringTable.LookupString(130672003);
        this.detail3TextBox.Location = new System.Drawing.Point(113, 362);
        this.detail3TextBox.Name = StringTable.LookupString(130672062);
        this.detail3TextBox.Size = new System.Drawing.Size(151, 20);
        this.detail3TextBox.TabIndex = 6;
        this.currencyCheckBox.AutoSize = true;
        this.currencyCheckBox.Location = new System.Drawing.Point(215, 15);
        this.currencyCheckBox.Name = StringTable.LookupString(130650730);
        this.currencyCheckBox.Size = new System.Drawing.Size(68, 17);
        this.currencyCheckBox.TabIndex = 11;
        this.currencyCheckBox.Text = StringTable.LookupString(130621457);
        this.currencyCheckBox.UseVisualStyleBackColor = true;
        this.currencyCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.termsLinkLabel.AutoSize = true;
        this.termsLinkLabel.Location = new System.Drawing.Point(136, 463);
        this.termsLinkLabel.Name = StringTable.LookupString(130671959);
        this.termsLinkLabel.Size = new System.Drawing.Size(167, 13);
        this.termsLinkLabel.TabIndex = 12;
        this.termsLinkLabel.TabStop = true;
        this.termsLinkLabel.Text = StringTable.LookupString(130650307);
        this.termsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(TermsLinkLabel_LinkClicked);
        this.termsCheckBox.AutoSize = true;
        this.termsCheckBox.Location = new System.Drawing.Point(114, 463);
        this.termsCheckBox.Name = StringTable.LookupString(130671985);
        this.termsCheckBox.Size = new System.Drawing.Size(15, 14);
        this.termsCheckBox.TabIndex = 13;
        this.termsCheckBox.UseVisualStyleBackColor = true;
        this.eodCheckBox.AutoSize = true;
        this.eodCheckBox.Location = new System.Drawing.Point(308, 34);
        this.eodCheckBox.Name = StringTable.LookupString(130672997);
        this.eodCheckBox.Size = new System.Drawing.Size(49, 17);
        this.eodCheckBox.TabIndex = 14;
        this.eodCheckBox.Text = StringTable.LookupString(130621610);
        this.eodCheckBox.UseVisualStyleBackColor = true;
        this.eodCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.exchangeComboBox.FormattingEnabled = true;
        this.exchangeComboBox.Items.AddRange(new object[] {
            string.Empty,
            StringTable.LookupString(130673218),
            StringTable.LookupString(130673266),
            StringTable.LookupString(130673261),
            StringTable.LookupString(130673180)});
        this.exchangeComboBox.Location = new System.Drawing.Point(289, 15);
        this.exchangeComboBox.Name = StringTable.LookupString(130671978);
        this.exchangeComboBox.Size = new System.Drawing.Size(108, 21);
        this.exchangeComboBox.TabIndex = 15;
        this.exchangeComboBox.Visible = false;
        this.exchangeComboBox.SelectedIndexChanged += new System.EventHandler(ExchangeComboBox_SelectedIndexChanged);
        this.forexCheckBox.AutoSize = true;
        this.forexCheckBox.Location = new System.Drawing.Point(215, 34);
        this.forexCheckBox.Name = StringTable.LookupString(130650698);
        this.forexCheckBox.Size = new System.Drawing.Size(96, 17);
        this.forexCheckBox.TabIndex = 16;
        this.forexCheckBox.Text = StringTable.LookupString(130677530);
        this.forexCheckBox.UseVisualStyleBackColor = true;
        this.forexCheckBox.CheckedChanged += new System.EventHandler(SegmentCheckBox_CheckedChanged);
        this.segmentGroupBox.Controls.Add(this.ncdexCheckBox);
        this.segmentGroupBox.Controls.Add(this.forexCheckBox);
        this.segmentGroupBox.Controls.Add(this.equityCheckBox);
        this.segmentGroupBox.Controls.Add(this.exchangeComboBox);
        this.segmentGroupBox.Controls.Add(this.mcxCheckBox);
        this.segmentGroupBox.Controls.Add(this.eodCheckBox);
        this.segmentGroupBox.Controls.Add(this.fnoCheckBox);
        this.segmentGroupBox.Controls.Add(this.currencyCheckBox);
        this.segmentGroupBox.Location = new System.Drawing.Point(113, 229);
        this.segmentGroupBox.Name = StringTable.LookupString(130615294);
        this.segmentGroupBox.Size = new System.Drawing.Size(407, 56);
        this.segmentGroupBox.TabIndex = 17;
        this.segmentGroupBox.TabStop = false;
        this.segmentLabel.AutoSize = true;
        this.segmentLabel.Location = new System.Drawing.Point(17, 248);
        this.segmentLabel.Name = StringTable.LookupString(130615198);
        this.segmentLabel.Size = new System.Drawing.Size(55, 13);
        this.segmentLabel.TabIndex = 0;
        this.segmentLabel.Text = StringTable.LookupString(130650693);
        this.noticeGroupBox.Controls.Add(this.noticeLabel);
        this.noticeGroupBox.Location = new System.Drawing.Point(19, -5);
        this.noticeGroupBox.Name = StringTable.LookupString(130615095);
        this.noticeGroupBox.Size = new System.Drawing.Size(583, 213);
        this.noticeGroupBox.TabIndex = 18;
        this.noticeGroupBox.TabStop = false;
        this.noticeLabel.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.noticeLabel.ForeColor = System.Drawing.Color.Red;
        this.noticeLabel.Location = new System.Drawing.Point(6, 13);
        this.noticeLabel.Name = StringTable.LookupString(130677553);
        this.noticeLabel.Size = new System.Drawing.Size(571, 197);
        this.noticeLabel.TabIndex = 0;
        this.noticeLabel.Text = resources.GetString(StringTable.LookupString(130677551));
        this.noticeLabel.Click += new System.EventHandler(NoticeLabel_Click);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(614, 517);
        this.Controls.Add(this.noticeGroupBox);
        this.Controls.Add(this.segmentGroupBox);
        this.Controls.Add(this.termsCheckBox);
        this.Controls.Add(this.termsLinkLabel);
        this.Controls.Add(this.remarksTextBox);
        this.Controls.Add(this.remarksLabel);
        this.Controls.Add(this.submitButton);
        this.Controls.Add(this.productComboBox);
        this.Controls.Add(this.detail3TextBox);
        this.Controls.Add(this.detail2TextBox);
        this.Controls.Add(this.detail3Label);
        this.Controls.Add(this.detail1TextBox);
        this.Controls.Add(this.detail2Label);
        this.Controls.Add(this.statusLabel);
        this.Controls.Add(this.detail1Label);
        this.Controls.Add(this.modeValueTextBox);
        this.Controls.Add(this.modeValueLabel);
        this.Controls.Add(this.modeComboBox);
        this.Controls.Add(this.referenceTextBox);
        this.Controls.Add(this.modeLabel);
        this.Controls.Add(this.referenceLabel);
        this.Controls.Add(this.productLabel);
        this.Controls.Add(this.contactTextBox);
        this.Controls.Add(this.contactLabel);
        this.Controls.Add(this.userTextBox);
        this.Controls.Add(this.segmentLabel);
        this.Controls.Add(this.userLabel);
        this.Name = StringTable.LookupString(130677952);
        this.Text = StringTable.LookupString(130674578);
        this.segmentGroupBox.ResumeLayout(false);
        this.segmentGroupBox.PerformLayout();
        this.noticeGroupBox.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Picks the notice text by product id: 6, 52, 65 and 66 each have their own string, and any
    /// other id falls back to a shared one.
    /// </summary>
    private string GetNoticeText() {
        string text = null;
        switch (ClientTag.ProductId) {
            case 6:
                text = StringTable.LookupString(130678000);
                break;
            case 52:
                text = StringTable.LookupString(130678685);
                break;
            case 65:
                text = StringTable.LookupString(130675390);
                break;
            case 66:
                text = StringTable.LookupString(130676059);
                break;
            default:
                text = StringTable.LookupString(130664551);
                break;
        }
        return text;
    }

    private void ApplyProductLayout() {
        eodCheckBox.Visible = false;
        termsLinkLabel.Visible = false;
        termsCheckBox.Visible = false;
        // The terms check box is visible only for these four products, and ValidateInput requires
        // it to be ticked only while it is visible.
        if (ClientTag.ProductId == 52 || ClientTag.ProductId == 6 || ClientTag.ProductId == 65 || ClientTag.ProductId == 66) {
            termsLinkLabel.Visible = true;
            termsCheckBox.Visible = true;
        }
        // For product 65 the EOD box shows but is disabled, so it can be checked only through the
        // EOD flag passed to the constructor.
        if (ClientTag.ProductId == 65) {
            eodCheckBox.Visible = true;
            eodCheckBox.Location = new System.Drawing.Point(310, 34);
            eodCheckBox.Enabled = false;
        }
        // Product 66 hides every other segment box, leaving the disabled EOD box and the exchange
        // list. Index 1 is selected because ExchangeComboBox_SelectedIndexChanged accepts only
        // that item.
        if (ClientTag.ProductId == 66) {
            eodCheckBox.Visible = true;
            eodCheckBox.Enabled = false;
            fnoCheckBox.Visible = false;
            mcxCheckBox.Visible = false;
            ncdexCheckBox.Visible = false;
            currencyCheckBox.Visible = false;
            equityCheckBox.Visible = false;
            forexCheckBox.Visible = false;
            eodCheckBox.Location = new System.Drawing.Point(150, 20);
            exchangeComboBox.Location = new System.Drawing.Point(20, 20);
            exchangeComboBox.Visible = true;
            exchangeComboBox.SelectedIndex = 1;
        }
    }

    private void ContactTextBox_TextChanged(object sender, System.EventArgs e) {
    }

    /// <summary>
    /// Keeps the label beside the mode value box in step with the chosen mode; choosing the first
    /// mode restores the label's designer text. SelectedItem is null when nothing is chosen, so the
    /// method returns early then.
    /// </summary>
    private void ModeComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
        object selected = modeComboBox.SelectedItem;
        if (selected == null)
            return;
        string mode = selected.ToString();
        if (string.Compare(mode, StringTable.LookupString(130671829), true) == 0)
            modeValueLabel.Text = StringTable.LookupString(130672218);
        if (string.Compare(mode, StringTable.LookupString(130671398), true) == 0)
            modeValueLabel.Text = StringTable.LookupString(130672255);
        if (string.Compare(mode, StringTable.LookupString(130671412), true) == 0)
            modeValueLabel.Text = StringTable.LookupString(130671790);
    }

    /// <summary>
    /// Once a submission has succeeded, further clicks just pause for three seconds and return
    /// without posting again.
    /// </summary>
    private void SubmitButton_Click(object sender, System.EventArgs e) {
        if (submitted) {
            System.Threading.Thread.Sleep(3000);
            return;
        }
        // Validation runs before the template is filled, so the SelectedItem calls below are not
        // reached while the product or mode list has no selection.
        string error = ValidateInput();
        if (error != null) {
            MessageBox.Show(error, StringTable.LookupString(130620167));
            return;
        }
        string body = StringTable.LookupString(130664552);
        string segments = GetSelectedSegments();
        // Remarks default to empty so their placeholder is always replaced by a string.
        string remarks = remarksTextBox.Text;
        if (remarks == null)
            remarks = string.Empty;
        // Each Replace swaps one placeholder in the template for a field value. Later replacements
        // scan the already-filled text, so a value containing a later placeholder is substituted
        // too.
        body = body.Replace(StringTable.LookupString(130651911), userTextBox.Text);
        body = body.Replace(StringTable.LookupString(130651952), contactTextBox.Text);
        body = body.Replace(StringTable.LookupString(130651948), segments);
        body = body.Replace(StringTable.LookupString(130672856), productComboBox.SelectedItem.ToString());
        body = body.Replace(StringTable.LookupString(130672887), referenceTextBox.Text);
        body = body.Replace(StringTable.LookupString(130677058), modeComboBox.SelectedItem.ToString());
        body = body.Replace(StringTable.LookupString(130677114), modeValueLabel.Text);
        body = body.Replace(StringTable.LookupString(130677015), modeValueTextBox.Text);
        body = body.Replace(StringTable.LookupString(130677001), detail1TextBox.Text);
        body = body.Replace(StringTable.LookupString(130677028), detail2TextBox.Text);
        body = body.Replace(StringTable.LookupString(130677471), detail3TextBox.Text);
        body = body.Replace(StringTable.LookupString(130672727), remarks);
        // Only the filled body's length feeds the hash. For example, a 100-character body gives
        // 67529852, and that number's decimal text is MD5-hashed and appended to the URL.
        int checksum = body.Length + 67529752;
        string hash = ValueEncoder.ComputeMd5Hex(checksum.ToString());
        // The URL is the server address, a fixed part, the product id, another fixed part and the
        // hash, joined in that order.
        string url = string.Concat(
            serverUrl,
            StringTable.LookupString(130672707),
            ClientTag.ProductId.ToString(),
            StringTable.LookupString(130665286),
            hash);
        string response = PostRequest(url, body);
        // Success is judged by the lower-cased response containing a marker string. On success the
        // flag set here makes later clicks skip posting.
        if (!string.IsNullOrEmpty(response) && response.ToLower().IndexOf(StringTable.LookupString(130653398)) >= 0) {
            statusLabel.Text = StringTable.LookupString(130665337);
            submitted = true;
            return;
        }
        // Failure, including the null that PostRequest returns after catching an exception, shows
        // the failure prefix followed by the response text, which adds nothing when it is null.
        statusLabel.Text = StringTable.LookupString(130673050) + response;
    }

    /// <summary>
    /// Returns null when every check passes. Otherwise each failing check appends its message, with
    /// a separator string before every message after the first. In C#, appending to a null string
    /// treats null as empty, so the first message needs no special case.
    /// </summary>
    private string ValidateInput() {
        string message = null;
        if (string.IsNullOrEmpty(userTextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130651031);
        }
        if (string.IsNullOrEmpty(contactTextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130651010);
        }
        if (string.IsNullOrEmpty(GetSelectedSegments())) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130677489);
        }
        if (productComboBox.SelectedItem == null) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130677393);
        }
        if (string.IsNullOrEmpty(referenceTextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130650961);
        }
        if (modeComboBox.SelectedItem == null) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130677412);
        }
        if (string.IsNullOrEmpty(modeValueTextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            // The message for an empty mode value names the field using the current mode label
            // text, as set by ModeComboBox_SelectedIndexChanged.
            message = message + modeValueLabel.Text + StringTable.LookupString(130677321);
        }
        if (string.IsNullOrEmpty(detail1TextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130677358);
        }
        if (string.IsNullOrEmpty(detail2TextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130677298);
        }
        if (string.IsNullOrEmpty(detail3TextBox.Text)) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130677696);
        }
        // The terms box is required only while ApplyProductLayout has made it visible.
        if (!termsCheckBox.Checked && termsCheckBox.Visible) {
            if (message != null)
                message += StringTable.LookupString(130614810);
            message += StringTable.LookupString(130651288);
        }
        return message;
    }

    /// <summary>
    /// Builds the segment text from checked boxes in a fixed order. The first selected segment uses
    /// one string and each later one uses another. The result stays null when nothing is selected,
    /// which ValidateInput reports as missing.
    /// </summary>
    private string GetSelectedSegments() {
        string segments = null;
        if (equityCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130621552) : StringTable.LookupString(130651213);
        if (forexCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130640259) : StringTable.LookupString(130651250);
        if (mcxCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130621848) : StringTable.LookupString(130651232);
        if (fnoCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130651142) : StringTable.LookupString(130651154);
        if (ncdexCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130621499) : StringTable.LookupString(130651169);
        if (currencyCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130640891) : StringTable.LookupString(130651614);
        if (eodCheckBox.Checked)
            segments += segments == null ? StringTable.LookupString(130621610) : StringTable.LookupString(130673009);
        // Only product 66 adds the exchange list's item, with a joining string placed before it
        // only when a segment precedes it.
        if (ClientTag.ProductId == 66 && exchangeComboBox.SelectedItem != null) {
            segments += segments == null ? string.Empty : StringTable.LookupString(130677655);
            segments += exchangeComboBox.SelectedItem.ToString();
        }
        return segments;
    }

    public string PostRequest(string url, string data) {
        try {
            // The body is ASCII-encoded, so characters outside ASCII become '?', and then
            // Base64-encoded.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(data);
            data = System.Convert.ToBase64String(bytes);
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Method = StringTable.LookupString(130633415);
            request.ContentType = StringTable.LookupString(130632308);
            // ContentLength equals the Base64 string's length, which matches the bytes the writer
            // sends because Base64 text is pure ASCII.
            request.ContentLength = data.Length;
            System.IO.Stream requestStream = request.GetRequestStream();
            System.IO.StreamWriter writer = new System.IO.StreamWriter(requestStream);
            writer.Write(data);
            writer.Flush();
            writer.Close();
            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream())) {
                return reader.ReadToEnd();
            }
        }
        catch (System.Exception) {
            // Any exception while sending the request or reading the response yields null instead
            // of propagating.
            return null;
        }
    }

    /// <summary>
    /// Opens the page from ResourceLookup.ReadSectionFour in a non-modal InfoWindow; nothing
    /// happens when that page has no URL.
    /// </summary>
    private void TermsLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
        PageInfo page = ResourceLookup.ReadSectionFour();
        if (string.IsNullOrEmpty(page.Url))
            return;
        InfoWindow window = new InfoWindow(page.Url);
        window.Show();
    }

    private void NoticeLabel_Click(object sender, System.EventArgs e) {
    }

    /// <summary>
    /// Limits the checked segment boxes to two. CheckedCount moves with each change, and a third
    /// check shows a message and unchecks the box, which re-enters this handler and brings the
    /// count back to two.
    /// </summary>
    private void SegmentCheckBox_CheckedChanged(object sender, System.EventArgs e) {
        System.Windows.Forms.CheckBox checkBox = sender as System.Windows.Forms.CheckBox;
        if (checkBox == null)
            return;
        if (checkBox.Checked)
            CheckedCount++;
        else
            CheckedCount--;
        if (CheckedCount > 2) {
            MessageBox.Show(StringTable.LookupString(130665701));
            checkBox.Checked = false;
        }
    }

    /// <summary>
    /// Any item other than the one at index 1, including the blank at index 0, triggers a message
    /// and a reset to index 1. The reset re-enters this handler, which then matches and stops.
    /// </summary>
    private void ExchangeComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
        if (exchangeComboBox.SelectedItem == null)
            return;
        if (exchangeComboBox.SelectedItem.ToString().CompareTo(StringTable.LookupString(130673218)) != 0) {
            MessageBox.Show(StringTable.LookupString(130665614));
            exchangeComboBox.SelectedIndex = 1;
        }
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label userLabel;
    private System.Windows.Forms.TextBox userTextBox;
    private System.Windows.Forms.CheckBox equityCheckBox;
    private System.Windows.Forms.CheckBox mcxCheckBox;
    private System.Windows.Forms.CheckBox fnoCheckBox;
    private System.Windows.Forms.CheckBox ncdexCheckBox;
    private System.Windows.Forms.Label modeLabel;
    private System.Windows.Forms.ComboBox modeComboBox;
    private System.Windows.Forms.Label referenceLabel;
    private System.Windows.Forms.TextBox referenceTextBox;
    private System.Windows.Forms.TextBox modeValueTextBox;
    private System.Windows.Forms.Label modeValueLabel;
    private System.Windows.Forms.Label detail1Label;
    private System.Windows.Forms.TextBox detail1TextBox;
    private System.Windows.Forms.Label productLabel;
    private System.Windows.Forms.ComboBox productComboBox;
    private System.Windows.Forms.Label contactLabel;
    private System.Windows.Forms.TextBox contactTextBox;
    private System.Windows.Forms.Button submitButton;
    private System.Windows.Forms.Label statusLabel;
    private System.Windows.Forms.TextBox remarksTextBox;
    private System.Windows.Forms.Label remarksLabel;
    private System.Windows.Forms.Label detail2Label;
    private System.Windows.Forms.TextBox detail2TextBox;
    private System.Windows.Forms.Label detail3Label;
    private System.Windows.Forms.TextBox detail3TextBox;
    private System.Windows.Forms.CheckBox currencyCheckBox;
    private System.Windows.Forms.LinkLabel termsLinkLabel;
    private System.Windows.Forms.CheckBox termsCheckBox;
    private System.Windows.Forms.CheckBox eodCheckBox;
    private System.Windows.Forms.ComboBox exchangeComboBox;
    private System.Windows.Forms.CheckBox forexCheckBox;
    private System.Windows.Forms.GroupBox segmentGroupBox;
    private System.Windows.Forms.Label segmentLabel;
    private System.Windows.Forms.GroupBox noticeGroupBox;
    private System.Windows.Forms.Label noticeLabel;

    /// <summary>
    /// Number of currently checked segment boxes, as tracked by SegmentCheckBox_CheckedChanged.
    /// </summary>
    public int CheckedCount;
    private string serverUrl;

    /// <summary>
    /// Set after a successful post so that SubmitButton_Click stops posting.
    /// </summary>
    private bool submitted;
    /// <summary>
    /// Holds the flags passed to the constructor; it is EntryKind.Invalid until the constructor
    /// assigns it.
    /// </summary>
    private EntryKind entryKind = EntryKind.Invalid;
}
