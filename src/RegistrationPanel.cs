/*
 * Shows a user control where a user enters an ID, a serial, a source choice with detail, contact
 * data and notes, and posts them as a registration request. The constructor fills the fields and
 * the source list, and may replace the vendor logo with an image file from disk. Picking a source
 * copies its value into the detail box. On the register button, the input is validated and the
 * values are substituted into a template string. A checksum derived from the payload length is
 * added to the address, and the reply text decides whether the panel marks itself registered or
 * shows the reply in the status label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

/// <summary>
/// Registration screen class.
/// </summary>
public sealed class RegistrationPanel : UserControl {
    string registrationUrl;
    /// <summary>
    /// Set only after a reply containing the success marker; once true, further register clicks
    /// send nothing.
    /// </summary>
    bool registered;

    IContainer components;

    CheckBox acceptCheckBox;
    LinkLabel termsLinkLabel;
    TextBox notesTextBox;
    Label notesLabel;
    Button registerButton;
    TextBox serialTextBox;
    Label serialLabel;
    TextBox userIdTextBox;
    Label userIdLabel;
    Label statusLabel;
    PictureBox logoPictureBox;
    PictureBox vendorLogoPictureBox;
    ComboBox sourceComboBox;
    Label sourceLabel;
    Label sourceDetailLabel;
    TextBox sourceDetailTextBox;
    Label nameLabel;
    TextBox nameTextBox;
    Label emailLabel;
    TextBox emailTextBox;
    Label phoneLabel;
    TextBox phoneTextBox;
    Label infoLabel;

    EntryKind entryKind = EntryKind.Invalid;

    internal RegistrationPanel (string userId, string serial, EntryKind kind, string url, string logoSource) {
        registrationUrl = url;

        // Must run first because it creates every control the following lines write to. It also
        // wires the event handlers, including the combo box handler that the SelectedIndex
        // assignment below triggers.
        InitializeComponent();

        userIdTextBox.Text = userId;
        serialTextBox.Text = serial;
        entryKind = kind;

        // Holds seven entries. The first and last carry an empty Value, so choosing either clears
        // the detail box and the user must type the detail. The other five fill it with a preset
        // value.
        ChoiceItem[] items = new ChoiceItem[7];

        ChoiceItem emptyChoice = new ChoiceItem();
        // ValidateInput recognises this placeholder entry by comparing names against the same
        // lookup, so the two must stay equal.
        emptyChoice.Name = StringTable.LookupString(130673623);
        emptyChoice.Value = string.Empty;
        items[0] = emptyChoice;

        ChoiceItem firstChoice = new ChoiceItem();
        firstChoice.Name = StringTable.LookupString(130673612);
        firstChoice.Value = StringTable.LookupString(130673658);
        items[1] = firstChoice;

        ChoiceItem secondChoice = new ChoiceItem();
        secondChoice.Name = StringTable.LookupString(130673647);
        secondChoice.Value = StringTable.LookupString(130673540);

        items[2] = secondChoice;

        ChoiceItem thirdChoice = new ChoiceItem();
        thirdChoice.Name = StringTable.LookupString(130673545);
        thirdChoice.Value = StringTable.LookupString(130673574);
        items[3] = thirdChoice;

        ChoiceItem fourthChoice = new ChoiceItem();
        fourthChoice.Name = StringTable.LookupString(130673579);
        fourthChoice.Value = StringTable.LookupString(130673475);
        items[4] = fourthChoice;

        ChoiceItem fifthChoice = new ChoiceItem();
        fifthChoice.Name = StringTable.LookupString(130673524);
        fifthChoice.Value = StringTable.LookupString(130673427);
        items[5] = fifthChoice;

        ChoiceItem otherChoice = new ChoiceItem();
        otherChoice.Name = StringTable.LookupString(130673412);
        otherChoice.Value = string.Empty;
        items[6] = otherChoice;

        sourceComboBox.Items.AddRange(items);
        // Moving from no selection to index 0 raises SelectedIndexChanged, so OnSourceChanged runs
        // and sets the detail box to the placeholder's empty Value.
        sourceComboBox.SelectedIndex = 0;

        // get sales rep logo if file exists
        string logoPath = FileStore.GetDataFilePath();
        FileStore.RestoreFromBackup(logoSource, logoPath);

        // If no file exists at the path, the resource image set in InitializeComponent stays
        // shown.
        if(System.IO.File.Exists(logoPath)){
            vendorLogoPictureBox.Image = Image.FromFile(logoPath);
        }
    }

    private void OnSourceChanged(object sender, EventArgs e) {
        ChoiceItem selected = sourceComboBox.SelectedItem as ChoiceItem;

        // SelectedItem is null when nothing is selected; the detail box then keeps its current
        // text.
        if(selected == null) {
            return;
        }

        sourceDetailTextBox.Text = selected.Value;
    }

    /// <summary>
    /// Validates user entered registration form data.
    /// </summary>
    /// <returns>Null if validated, else the errors.</returns>
    string ValidateInput() {
        // Stays null until a check fails. Each failing check adds the separator only when earlier
        // messages exist. With an empty user ID and phone, the result is the ID message, the
        // separator, then the phone message; with every check passing, null is returned.
        string errors = null;

        if (string.IsNullOrEmpty(userIdTextBox.Text))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130651031);
        }
        if (string.IsNullOrEmpty(serialTextBox.Text))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130651010);
        }
        ChoiceItem selected = sourceComboBox.SelectedItem as ChoiceItem;

        // A null selection and the placeholder entry both count as no source chosen.
        if (selected == null || selected.Name == StringTable.LookupString(130673623))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130673874);
        }
        if (string.IsNullOrEmpty(sourceDetailTextBox.Text))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130650961);
        }
        if (string.IsNullOrEmpty(nameTextBox.Text))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130650980);
        }
        if (string.IsNullOrEmpty(phoneTextBox.Text))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130650941);
        }
        if (string.IsNullOrEmpty(emailTextBox.Text))
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130651382);
        }
        // When the checkbox is hidden, the acceptance check is skipped.
        if (!acceptCheckBox.Checked && acceptCheckBox.Visible)
        {
            if (errors != null) errors += StringTable.LookupString(130614810);
            errors += StringTable.LookupString(130651288);
        }
        return errors;
    }

    /// <summary>
    /// Handles click on the web-site link. The feed web-site is displayed inside a browser component
    /// in an new window.
    /// </summary>
    /// <param name="sender">The text block component within the link label on which the click notification
    /// was performed or the actual link label component.</param>
    /// <param name="e">Mouse event details.</param>
    void OnTermsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {

        PageInfo page = ResourceLookup.ReadSectionFour();

        // With no URL the click does nothing; otherwise a separate window opens without blocking
        // the panel.
        if (string.IsNullOrEmpty(page.Url))
            return;

        InfoWindow window = new InfoWindow(page.Url);
        window.Show();
    }

    /// <summary>
    /// Returns the display Name, not the Value, of the chosen source, or an empty string if nothing
    /// is selected; this is what goes into the payload.
    /// </summary>
    string GetSelectedSourceName() {
        string name = string.Empty;

        ChoiceItem selected = sourceComboBox.SelectedItem as ChoiceItem;
        if(selected != null){
            name = selected.Name;
        }

        return name;
    }

    void OnRegisterClicked(object sender, EventArgs e) {
        // To avoid continual retrying if our connection is broken
        if(registered) {
            // The wait blocks the UI thread for three seconds on each click and then returns
            // without posting again.
            Thread.Sleep(millisecondsTimeout:3000);
            return;
        }

        string errors = ValidateInput();

        if(errors != null) {
            MessageBox.Show(errors, StringTable.LookupString(130620167));
            return;
        }

        // String.Replace swaps every occurrence of each placeholder, so a placeholder appearing
        // twice in the template receives the value twice.
        string payload = StringTable.LookupString(130673904);

        string sourceName = GetSelectedSourceName();

        string notes = notesTextBox.Text;
        // Ensures the notes placeholder is replaced by an empty string when the box yields null.
        if(notes == null) notes = string.Empty;

        payload = payload.Replace(StringTable.LookupString(130651911), userIdTextBox.Text);
        payload = payload.Replace(StringTable.LookupString(130651952), serialTextBox.Text);
        payload = payload.Replace(StringTable.LookupString(130651948), sourceName);
        payload = payload.Replace(StringTable.LookupString(130672887), sourceDetailTextBox.Text);
        payload = payload.Replace(StringTable.LookupString(130672864), nameTextBox.Text);
        payload = payload.Replace(StringTable.LookupString(130672775), emailTextBox.Text);
        payload = payload.Replace(StringTable.LookupString(130672831), phoneTextBox.Text);
        payload = payload.Replace(StringTable.LookupString(130672727), notes);

        // The checksum depends only on the final payload length. A 250-character payload gives
        // 67530002, whose decimal text is hashed. Edits that keep the length keep the same
        // checksum.
        int checkValue = payload.Length + 67529752;
        string checksum = ValueEncoder.ComputeMd5Hex(checkValue.ToString());

        // The address is built in order from the stored URL, a fixed segment, the product ID,
        // another fixed segment and the checksum.
        string address = registrationUrl + StringTable.LookupString(130672707) + ClientTag.ProductId.ToString() + StringTable.LookupString(130672759) + checksum;

        string response = Transmitter.PostPayload(address, payload);

        // The reply is lowered before searching for the marker, so success depends only on the
        // marker appearing somewhere in it. An empty or null reply counts as failure.
        if(!string.IsNullOrEmpty(response) && response.ToLower().IndexOf(StringTable.LookupString(130653398)) >= 0) {        
            statusLabel.Text = StringTable.LookupString(130672663);
            registered = true;
            return;
        }

        // On failure the reply follows the prefix, so a null reply shows only the prefix.
        // Registered stays false, so another click posts again.
        statusLabel.Text = StringTable.LookupString(130673050) + response;
    }

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Windows Component Designer generated code

    /// <summary>
    /// Besides placing the controls, this is the only place the three event handlers are attached.
    /// The vendor logo gets a default resource image here that the constructor may replace.
    /// </summary>
    void InitializeComponent() {

        ComponentResourceManager resources = new ComponentResourceManager(typeof(RegistrationPanel));

        acceptCheckBox = new CheckBox();
        termsLinkLabel = new LinkLabel();
        notesTextBox = new TextBox();
        notesLabel = new Label();
        registerButton = new Button();
        serialTextBox = new TextBox();
        serialLabel = new Label();
        userIdTextBox = new TextBox();
        userIdLabel = new Label();
        statusLabel = new Label();
        logoPictureBox = new PictureBox();
        vendorLogoPictureBox = new PictureBox();
        sourceComboBox = new ComboBox();
        sourceLabel = new Label();
        sourceDetailLabel = new Label();
        sourceDetailTextBox = new TextBox();
        nameLabel = new Label();
        nameTextBox = new TextBox();
        emailLabel = new Label();
        emailTextBox = new TextBox();
        phoneLabel = new Label();
        phoneTextBox = new TextBox();
        infoLabel = new Label();
        ((ISupportInitialize)(logoPictureBox)).BeginInit();
        ((ISupportInitialize)(vendorLogoPictureBox)).BeginInit();
        SuspendLayout();

        acceptCheckBox.AutoSize = true;
        acceptCheckBox.Location = new Point(132, 369);
        acceptCheckBox.Name = StringTable.LookupString(130653954);
        acceptCheckBox.Size = new Size(15, 14);
        acceptCheckBox.TabIndex = 22;
        acceptCheckBox.UseVisualStyleBackColor = true;

        termsLinkLabel.AutoSize = true;
        termsLinkLabel.Location = new Point(154, 369);
        termsLinkLabel.Name = StringTable.LookupString(130653990);
        termsLinkLabel.Size = new Size(167, 13);
        termsLinkLabel.TabIndex = 21;
        termsLinkLabel.TabStop = true;
        termsLinkLabel.Text = StringTable.LookupString(130650307);
        termsLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnTermsLinkClicked);

        notesTextBox.Location = new Point(131, 301);
        notesTextBox.Multiline = true;
        notesTextBox.Name = StringTable.LookupString(130650347);
        notesTextBox.ScrollBars = ScrollBars.Both;
        notesTextBox.Size = new Size(351, 65);
        notesTextBox.TabIndex = 16;

        notesLabel.AutoSize = true;
        notesLabel.Location = new Point(16, 318);
        notesLabel.Name = StringTable.LookupString(130636400);
        notesLabel.Size = new Size(49, 13);
        notesLabel.TabIndex = 19;
        notesLabel.Text = StringTable.LookupString(130650245);

        registerButton.Location = new Point(19, 392);
        registerButton.Name = StringTable.LookupString(130650251);
        registerButton.Size = new Size(110, 23);
        registerButton.TabIndex = 17;
        registerButton.Text = StringTable.LookupString(130650298);
        registerButton.UseVisualStyleBackColor = true;
        registerButton.Click += new EventHandler(OnRegisterClicked);

        serialTextBox.Location = new Point(132, 174);
        serialTextBox.Name = StringTable.LookupString(130650199);
        serialTextBox.Size = new Size(350, 20);
        serialTextBox.TabIndex = 20;

        serialLabel.AutoSize = true;
        serialLabel.Location = new Point(16, 176);
        serialLabel.Name = StringTable.LookupString(130615258);
        serialLabel.Size = new Size(32, 13);
        serialLabel.TabIndex = 14;
        serialLabel.Text = StringTable.LookupString(130650183);

        userIdTextBox.Location = new Point(132, 153);
        userIdTextBox.Name = StringTable.LookupString(130650187);
        userIdTextBox.Size = new Size(350, 20);
        userIdTextBox.TabIndex = 18;

        userIdLabel.AutoSize = true;
        userIdLabel.Location = new Point(16, 155);
        userIdLabel.Name = StringTable.LookupString(130622425);
        userIdLabel.Size = new Size(32, 13);
        userIdLabel.TabIndex = 15;
        userIdLabel.Text = StringTable.LookupString(130654019);

        statusLabel.ForeColor = Color.Red;
        statusLabel.Location = new Point(135, 388);
        statusLabel.Name = StringTable.LookupString(130650232);
        statusLabel.Size = new Size(347, 37);
        statusLabel.TabIndex = 23;
        statusLabel.Text = StringTable.LookupString(130650219);

        logoPictureBox.BackColor = Color.Transparent;
        logoPictureBox.Image = (Image)resources.GetObject(StringTable.LookupString(130657574));
        logoPictureBox.Location = new Point(19, 38);
        logoPictureBox.Name = StringTable.LookupString(130658047);
        logoPictureBox.Size = new Size(153, 65);
        logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
        logoPictureBox.TabIndex = 24;
        logoPictureBox.TabStop = false;

        vendorLogoPictureBox.BackColor = Color.Transparent;
        vendorLogoPictureBox.Image = (Image)resources.GetObject(StringTable.LookupString(130650117));
        vendorLogoPictureBox.Location = new Point(195, 2);
        vendorLogoPictureBox.Name = StringTable.LookupString(130650173);
        vendorLogoPictureBox.Size = new Size(150, 150);
        vendorLogoPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
        vendorLogoPictureBox.TabIndex = 24;
        vendorLogoPictureBox.TabStop = false;

        sourceComboBox.FormattingEnabled = true;
        sourceComboBox.Location = new Point(132, 195);
        sourceComboBox.Name = StringTable.LookupString(130674279);
        sourceComboBox.Size = new Size(350, 21);
        sourceComboBox.TabIndex = 25;
        sourceComboBox.SelectedIndexChanged += new EventHandler(OnSourceChanged);

        sourceLabel.AutoSize = true;
        sourceLabel.Location = new Point(16, 196);
        sourceLabel.Name = StringTable.LookupString(130615198);
        sourceLabel.Size = new Size(50, 13);
        sourceLabel.TabIndex = 14;
        sourceLabel.Text = StringTable.LookupString(130674198);

        sourceDetailLabel.AutoSize = true;
        sourceDetailLabel.Location = new Point(15, 219);
        sourceDetailLabel.Name = StringTable.LookupString(130640515);
        sourceDetailLabel.Size = new Size(73, 13);
        sourceDetailLabel.TabIndex = 14;
        sourceDetailLabel.Text = StringTable.LookupString(130650554);

        sourceDetailTextBox.Location = new Point(132, 217);
        sourceDetailTextBox.Name = StringTable.LookupString(130650454);
        sourceDetailTextBox.Size = new Size(350, 20);
        sourceDetailTextBox.TabIndex = 20;

        nameLabel.AutoSize = true;
        nameLabel.Location = new Point(16, 240);
        nameLabel.Name = StringTable.LookupString(130636773);
        nameLabel.Size = new Size(115, 13);
        nameLabel.TabIndex = 14;
        nameLabel.Text = StringTable.LookupString(130650433);

        nameTextBox.Location = new Point(132, 238);
        nameTextBox.Name = StringTable.LookupString(130650469);
        nameTextBox.Size = new Size(350, 20);
        nameTextBox.TabIndex = 20;

        emailLabel.AutoSize = true;
        emailLabel.Location = new Point(15, 261);
        emailLabel.Name = StringTable.LookupString(130636767);
        emailLabel.Size = new Size(97, 13);
        emailLabel.TabIndex = 14;
        emailLabel.Text = StringTable.LookupString(130650399);

        emailTextBox.Location = new Point(131, 259);
        emailTextBox.Name = StringTable.LookupString(130650423);
        emailTextBox.Size = new Size(350, 20);
        emailTextBox.TabIndex = 20;

        phoneLabel.AutoSize = true;
        phoneLabel.Location = new Point(15, 282);
        phoneLabel.Name = StringTable.LookupString(130658239);
        phoneLabel.Size = new Size(119, 13);
        phoneLabel.TabIndex = 14;
        phoneLabel.Text = StringTable.LookupString(130650409);

        phoneTextBox.Location = new Point(131, 280);
        phoneTextBox.Name = StringTable.LookupString(130650829);
        phoneTextBox.Size = new Size(350, 20);
        phoneTextBox.TabIndex = 20;

        infoLabel.BorderStyle = BorderStyle.FixedSingle;
        infoLabel.Font = new Font(StringTable.LookupString(130625288), 8.25F, FontStyle.Bold, GraphicsUnit.Point,
            ((Byte)(0)));
        infoLabel.ForeColor = Color.Blue;
        infoLabel.Location = new Point(376, 38);
        infoLabel.Name = StringTable.LookupString(130636776);
        infoLabel.Padding = new Padding(6, 2, 2, 2);
        infoLabel.Size = new Size(200, 75);
        infoLabel.TabIndex = 15;
        infoLabel.Text = StringTable.LookupString(130650874);
        infoLabel.TextAlign = ContentAlignment.MiddleLeft;

        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.Control;
        Controls.Add(sourceComboBox);
        Controls.Add(vendorLogoPictureBox);
        Controls.Add(logoPictureBox);
        Controls.Add(statusLabel);
        Controls.Add(acceptCheckBox);
        Controls.Add(termsLinkLabel);
        Controls.Add(notesTextBox);
        Controls.Add(notesLabel);
        Controls.Add(registerButton);
        Controls.Add(phoneTextBox);
        Controls.Add(emailTextBox);
        Controls.Add(phoneLabel);
        Controls.Add(nameTextBox);
        Controls.Add(emailLabel);
        Controls.Add(sourceDetailTextBox);
        Controls.Add(nameLabel);
        Controls.Add(serialTextBox);
        Controls.Add(sourceDetailLabel);
        Controls.Add(sourceLabel);
        Controls.Add(serialLabel);
        Controls.Add(userIdTextBox);
        Controls.Add(infoLabel);
        Controls.Add(userIdLabel);
        Name = StringTable.LookupString(130674180);
        Size = new Size(592, 465);
        ((ISupportInitialize)(logoPictureBox)).EndInit();
        ((ISupportInitialize)(vendorLogoPictureBox)).EndInit();
        ResumeLayout(false);
        PerformLayout();

    }
    #endregion
}
