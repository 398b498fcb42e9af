using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

sealed class SetupPanel : FormBase
{
    #region Variables
    System.ComponentModel.IContainer components;
    GroupBox NinjaTraderGroup;
    Button FindNTPathBtn;
    TextBox NinjaTraderPathTB;
    Label NinjaTraderPathNameL;
    GroupBox ExternalDataGroup;
    Button DataPathBtn;
    TextBox DataPathTB;
    Label DataPathL;
    GroupBox InternalDataGroup;
    Button InternalPortPathBtn;
    TextBox InternalPortPathTB;
    Label InternalPortPathL;
    Button NinjaTradePathBtn;
    TextBox NinjaTraderFileTB;
    Label NinjaTraderFileL;
    CheckBox AccountUseLayaways;
    CheckBox AccountUseCallsCB;
    GroupBox SocketGroup;
    CheckBox ConnectEnableCB;
    Button ConnectBtn;
    Label ConnectPathL;
    Button ConnectPathBtn;
    TextBox ConnectPathTB;
    Label ConnectInfoL;
    GroupBox GeneralGroup;
    CheckBox GeneralOptionCB;
    Button NinjaTraderPathBtn;
    CheckBox SocketDisabledCB;
    Label label10;
    CheckBox InternalTestSocketCB;
    GroupBox DebugGroup;
    Button LogDataPathBtn;
    TextBox LogDataPathTB;
    Label LogDataPathL;
    CheckBox UseLogDataFilesCB;
    CheckBox UseStrictCallsCB;
    Label label3;
    Label ConnectStatusL;
    GroupBox SocketGroup2;
    Button DataPortPathBtn;
    TextBox DataPortPathTB;
    Label label14;
    CheckBox DataPortEnableCB;
    Label label12;
    Button DataPortFindBtn;
    ComboBox LevelCombo;
    Label label16;
    Label label17;
    Label label25;
    CheckBox LogDataExtrasCB;
    Label label18;
    Label label20;
    Label label21;
    Label label13;
    TextBox StrictCallsUserNameTB;
    TextBox StrictCallsPasswordTB;
    TextBox StrictCallsExchangeCodeTB;
    Label label22;
    Label label15;
    Label label26;
    Label label19;
    Label label24;
    Label label23;
    IWatchlistHost host;
    bool Dirty;
    #endregion

    #region Constructors
    internal SetupPanel(IWatchlistHost host)
    {
        this.host = host;
        InitializeComponent();
        InternalTestSocketCB.CheckedChanged += new EventHandler(OnDebugCheckBox);

        Dirty = false;
    }

    internal SetupPanel(IWatchlistHost host, string tabPage)
        : this(host)
    {
        this.NinjaTraderGroup.Visible = false;
        this.InternalDataGroup.Visible = false;
        this.ExternalDataGroup.Visible = false;
        this.DebugGroup.Visible = false;

        if (String.Compare(tabPage, StringTable.LookupString(130669065), true) == 0)
        {
            string filePath = AccountProvider.GetTokenD();
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = ProcessLauncher.FindInstallPath();
                AccountProvider.SaveTokenPairAlt(filePath);
            }

            this.NinjaTraderGroup.Visible = true;
            this.NinjaTraderGroup.Location = new System.Drawing.Point(12, 10);
        }
        else if (String.Compare(tabPage, StringTable.LookupString(130621623), true) == 0)
        {
            this.ExternalDataGroup.Visible = true;
            this.ExternalDataGroup.Location = new System.Drawing.Point(12, 10);
        }
        else if (String.Compare(tabPage, StringTable.LookupString(130626982), true) == 0)
        {
            this.InternalDataGroup.Visible = true;
            this.InternalDataGroup.Location = new System.Drawing.Point(12, 10);
        }
        else if (String.Compare(tabPage, StringTable.LookupString(130621585), true) == 0)
        {
            this.SocketGroup.Visible = true;
            this.SocketGroup.Location = new System.Drawing.Point(12, 10);
        }
        else if (String.Compare(tabPage, StringTable.LookupString(130669520), true) == 0)
        {
            this.GeneralGroup.Visible = true;
            this.GeneralGroup.Location = new System.Drawing.Point(12, 10);
        }
        else if (String.Compare(tabPage, StringTable.LookupString(130554295), true) == 0)
        {
            this.DebugGroup.Visible = true;
            this.DebugGroup.Location = new System.Drawing.Point(12, 10);
        }
        else if (String.Compare(tabPage, StringTable.LookupString(130621863), true) == 0)
        {
            this.SocketGroup2.Visible = true;
            this.SocketGroup2.Location = new System.Drawing.Point(12, 10);
        }
        else
        {
            string invalidTabMessage = StringTable.LookupString(130554278);
            Logger.WriteMessage(LogLevel.Error, invalidTabMessage, new object[] { tabPage });
        }

        LogDataPathL.Text = StringTable.LookupString(130554181);

        Dirty = GetConfigurationSettings();
    }


    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion


    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupPanel));
        this.NinjaTraderGroup = new System.Windows.Forms.GroupBox();
        this.label24 = new System.Windows.Forms.Label();
        this.label23 = new System.Windows.Forms.Label();
        this.UseStrictCallsCB = new System.Windows.Forms.CheckBox();
        this.AccountUseCallsCB = new System.Windows.Forms.CheckBox();
        this.AccountUseLayaways = new System.Windows.Forms.CheckBox();
        this.NinjaTradePathBtn = new System.Windows.Forms.Button();
        this.NinjaTraderPathBtn = new System.Windows.Forms.Button();
        this.FindNTPathBtn = new System.Windows.Forms.Button();
        this.NinjaTraderFileTB = new System.Windows.Forms.TextBox();
        this.NinjaTraderFileL = new System.Windows.Forms.Label();
        this.NinjaTraderPathTB = new System.Windows.Forms.TextBox();
        this.NinjaTraderPathNameL = new System.Windows.Forms.Label();
        this.ExternalDataGroup = new System.Windows.Forms.GroupBox();
        this.label22 = new System.Windows.Forms.Label();
        this.label15 = new System.Windows.Forms.Label();
        this.LevelCombo = new System.Windows.Forms.ComboBox();
        this.label16 = new System.Windows.Forms.Label();
        this.label17 = new System.Windows.Forms.Label();
        this.InternalTestSocketCB = new System.Windows.Forms.CheckBox();
        this.SocketDisabledCB = new System.Windows.Forms.CheckBox();
        this.DataPathBtn = new System.Windows.Forms.Button();
        this.DataPathTB = new System.Windows.Forms.TextBox();
        this.label3 = new System.Windows.Forms.Label();
        this.label10 = new System.Windows.Forms.Label();
        this.DataPathL = new System.Windows.Forms.Label();
        this.InternalDataGroup = new System.Windows.Forms.GroupBox();
        this.InternalPortPathBtn = new System.Windows.Forms.Button();
        this.InternalPortPathTB = new System.Windows.Forms.TextBox();
        this.InternalPortPathL = new System.Windows.Forms.Label();
        this.SocketGroup = new System.Windows.Forms.GroupBox();
        this.ConnectStatusL = new System.Windows.Forms.Label();
        this.ConnectPathBtn = new System.Windows.Forms.Button();
        this.ConnectPathTB = new System.Windows.Forms.TextBox();
        this.ConnectInfoL = new System.Windows.Forms.Label();
        this.ConnectPathL = new System.Windows.Forms.Label();
        this.ConnectBtn = new System.Windows.Forms.Button();
        this.ConnectEnableCB = new System.Windows.Forms.CheckBox();
        this.GeneralGroup = new System.Windows.Forms.GroupBox();
        this.GeneralOptionCB = new System.Windows.Forms.CheckBox();
        this.DebugGroup = new System.Windows.Forms.GroupBox();
        this.label26 = new System.Windows.Forms.Label();
        this.label18 = new System.Windows.Forms.Label();
        this.label19 = new System.Windows.Forms.Label();
        this.label20 = new System.Windows.Forms.Label();
        this.label21 = new System.Windows.Forms.Label();
        this.label13 = new System.Windows.Forms.Label();
        this.label25 = new System.Windows.Forms.Label();
        this.LogDataExtrasCB = new System.Windows.Forms.CheckBox();
        this.LogDataPathBtn = new System.Windows.Forms.Button();
        this.StrictCallsUserNameTB = new System.Windows.Forms.TextBox();
        this.StrictCallsPasswordTB = new System.Windows.Forms.TextBox();
        this.StrictCallsExchangeCodeTB = new System.Windows.Forms.TextBox();
        this.LogDataPathTB = new System.Windows.Forms.TextBox();
        this.LogDataPathL = new System.Windows.Forms.Label();
        this.UseLogDataFilesCB = new System.Windows.Forms.CheckBox();
        this.SocketGroup2 = new System.Windows.Forms.GroupBox();
        this.DataPortFindBtn = new System.Windows.Forms.Button();
        this.label12 = new System.Windows.Forms.Label();
        this.DataPortEnableCB = new System.Windows.Forms.CheckBox();
        this.DataPortPathBtn = new System.Windows.Forms.Button();
        this.DataPortPathTB = new System.Windows.Forms.TextBox();
        this.label14 = new System.Windows.Forms.Label();
        this.NinjaTraderGroup.SuspendLayout();
        this.ExternalDataGroup.SuspendLayout();
        this.InternalDataGroup.SuspendLayout();
        this.SocketGroup.SuspendLayout();
        this.GeneralGroup.SuspendLayout();
        this.DebugGroup.SuspendLayout();
        this.SocketGroup2.SuspendLayout();
        this.SuspendLayout();
        // 
        // NinjaTraderGroup
        // 
        this.NinjaTraderGroup.Controls.Add(this.label24);
        this.NinjaTraderGroup.Controls.Add(this.label23);
        this.NinjaTraderGroup.Controls.Add(this.UseStrictCallsCB);
        this.NinjaTraderGroup.Controls.Add(this.AccountUseCallsCB);
        this.NinjaTraderGroup.Controls.Add(this.AccountUseLayaways);
        this.NinjaTraderGroup.Controls.Add(this.NinjaTradePathBtn);
        this.NinjaTraderGroup.Controls.Add(this.NinjaTraderPathBtn);
        this.NinjaTraderGroup.Controls.Add(this.FindNTPathBtn);
        this.NinjaTraderGroup.Controls.Add(this.NinjaTraderFileTB);
        this.NinjaTraderGroup.Controls.Add(this.NinjaTraderFileL);
        this.NinjaTraderGroup.Controls.Add(this.NinjaTraderPathTB);
        this.NinjaTraderGroup.Controls.Add(this.NinjaTraderPathNameL);
        this.NinjaTraderGroup.Location = new System.Drawing.Point(13, 11);
        this.NinjaTraderGroup.Name = StringTable.LookupString(130554227);
        this.NinjaTraderGroup.Size = new System.Drawing.Size(383, 319);
        this.NinjaTraderGroup.TabIndex = 0;
        this.NinjaTraderGroup.TabStop = false;
        // 
        // label24
        // 
        this.label24.Font = new System.Drawing.Font(StringTable.LookupString(130653844), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label24.ForeColor = System.Drawing.Color.Red;
        this.label24.Location = new System.Drawing.Point(14, 172);
        this.label24.Name = StringTable.LookupString(130554219);
        this.label24.Size = new System.Drawing.Size(357, 106);
        this.label24.TabIndex = 14;
        this.label24.Text = resources.GetString(StringTable.LookupString(130554137));
        // 
        // label23
        // 
        this.label23.AutoSize = true;
        this.label23.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label23.Location = new System.Drawing.Point(12, 154);
        this.label23.Name = StringTable.LookupString(130554122);
        this.label23.Size = new System.Drawing.Size(251, 13);
        this.label23.TabIndex = 13;
        this.label23.Text = StringTable.LookupString(130554168);
        // 
        // UseStrictCallsCB
        // 
        this.UseStrictCallsCB.AutoSize = true;
        this.UseStrictCallsCB.Location = new System.Drawing.Point(19, 91);
        this.UseStrictCallsCB.Name = StringTable.LookupString(130554568);
        this.UseStrictCallsCB.Size = new System.Drawing.Size(91, 17);
        this.UseStrictCallsCB.TabIndex = 4;
        this.UseStrictCallsCB.Text = StringTable.LookupString(130554595);
        this.UseStrictCallsCB.UseVisualStyleBackColor = true;
        this.UseStrictCallsCB.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // AccountUseCallsCB
        // 
        this.AccountUseCallsCB.AutoSize = true;
        this.AccountUseCallsCB.Location = new System.Drawing.Point(19, 111);
        this.AccountUseCallsCB.Name = StringTable.LookupString(130554527);
        this.AccountUseCallsCB.Size = new System.Drawing.Size(270, 17);
        this.AccountUseCallsCB.TabIndex = 3;
        this.AccountUseCallsCB.Text = StringTable.LookupString(130554556);
        this.AccountUseCallsCB.UseVisualStyleBackColor = true;
        this.AccountUseCallsCB.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // AccountUseLayaways
        // 
        this.AccountUseLayaways.AutoSize = true;
        this.AccountUseLayaways.Location = new System.Drawing.Point(19, 129);
        this.AccountUseLayaways.Name = StringTable.LookupString(130554442);
        this.AccountUseLayaways.Size = new System.Drawing.Size(310, 17);
        this.AccountUseLayaways.TabIndex = 3;
        this.AccountUseLayaways.Text = StringTable.LookupString(130554472);
        this.AccountUseLayaways.UseVisualStyleBackColor = true;
        this.AccountUseLayaways.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // NinjaTradePathBtn
        // 
        this.NinjaTradePathBtn.Location = new System.Drawing.Point(352, 65);
        this.NinjaTradePathBtn.Name = StringTable.LookupString(130637197);
        this.NinjaTradePathBtn.Size = new System.Drawing.Size(29, 23);
        this.NinjaTradePathBtn.TabIndex = 2;
        this.NinjaTradePathBtn.Text = StringTable.LookupString(130554837);
        this.NinjaTradePathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.NinjaTradePathBtn.UseVisualStyleBackColor = true;
        this.NinjaTradePathBtn.Click += new System.EventHandler(this.OnNTFileBrowse);
        // 
        // NinjaTraderPathBtn
        // 
        this.NinjaTraderPathBtn.Location = new System.Drawing.Point(214, 38);
        this.NinjaTraderPathBtn.Name = StringTable.LookupString(130554847);
        this.NinjaTraderPathBtn.Size = new System.Drawing.Size(134, 22);
        this.NinjaTraderPathBtn.TabIndex = 2;
        this.NinjaTraderPathBtn.Text = StringTable.LookupString(130634588);
        this.NinjaTraderPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.NinjaTraderPathBtn.UseVisualStyleBackColor = true;
        this.NinjaTraderPathBtn.Click += new System.EventHandler(this.OnNTPathBrowse);
        // 
        // FindNTPathBtn
        // 
        this.FindNTPathBtn.Location = new System.Drawing.Point(104, 38);
        this.FindNTPathBtn.Name = StringTable.LookupString(130637242);
        this.FindNTPathBtn.Size = new System.Drawing.Size(104, 22);
        this.FindNTPathBtn.TabIndex = 2;
        this.FindNTPathBtn.Text = StringTable.LookupString(130554874);
        this.FindNTPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.FindNTPathBtn.UseVisualStyleBackColor = true;
        this.FindNTPathBtn.Click += new System.EventHandler(this.OnNT7UpdatePath);
        // 
        // NinjaTraderFileTB
        // 
        this.NinjaTraderFileTB.Location = new System.Drawing.Point(104, 66);
        this.NinjaTraderFileTB.Name = StringTable.LookupString(130637139);
        this.NinjaTraderFileTB.Size = new System.Drawing.Size(244, 20);
        this.NinjaTraderFileTB.TabIndex = 1;
        this.NinjaTraderFileTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // NinjaTraderFileL
        // 
        this.NinjaTraderFileL.AutoSize = true;
        this.NinjaTraderFileL.Location = new System.Drawing.Point(16, 68);
        this.NinjaTraderFileL.Name = StringTable.LookupString(130640515);
        this.NinjaTraderFileL.Size = new System.Drawing.Size(82, 13);
        this.NinjaTraderFileL.TabIndex = 0;
        this.NinjaTraderFileL.Text = StringTable.LookupString(130637128);
        // 
        // NinjaTraderPathTB
        // 
        this.NinjaTraderPathTB.Location = new System.Drawing.Point(104, 16);
        this.NinjaTraderPathTB.Name = StringTable.LookupString(130637158);
        this.NinjaTraderPathTB.Size = new System.Drawing.Size(273, 20);
        this.NinjaTraderPathTB.TabIndex = 1;
        this.NinjaTraderPathTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // NinjaTraderPathNameL
        // 
        this.NinjaTraderPathNameL.AutoSize = true;
        this.NinjaTraderPathNameL.Location = new System.Drawing.Point(16, 18);
        this.NinjaTraderPathNameL.Name = StringTable.LookupString(130622425);
        this.NinjaTraderPathNameL.Size = new System.Drawing.Size(77, 13);
        this.NinjaTraderPathNameL.TabIndex = 0;
        this.NinjaTraderPathNameL.Text = StringTable.LookupString(130637087);
        // 
        // ExternalDataGroup
        // 
        this.ExternalDataGroup.Controls.Add(this.label22);
        this.ExternalDataGroup.Controls.Add(this.label15);
        this.ExternalDataGroup.Controls.Add(this.LevelCombo);
        this.ExternalDataGroup.Controls.Add(this.label16);
        this.ExternalDataGroup.Controls.Add(this.label17);
        this.ExternalDataGroup.Controls.Add(this.InternalTestSocketCB);
        this.ExternalDataGroup.Controls.Add(this.SocketDisabledCB);
        this.ExternalDataGroup.Controls.Add(this.DataPathBtn);
        this.ExternalDataGroup.Controls.Add(this.DataPathTB);
        this.ExternalDataGroup.Controls.Add(this.label3);
        this.ExternalDataGroup.Controls.Add(this.label10);
        this.ExternalDataGroup.Controls.Add(this.DataPathL);
        this.ExternalDataGroup.Location = new System.Drawing.Point(11, 345);
        this.ExternalDataGroup.Name = StringTable.LookupString(130554768);
        this.ExternalDataGroup.Size = new System.Drawing.Size(383, 261);
        this.ExternalDataGroup.TabIndex = 1;
        this.ExternalDataGroup.TabStop = false;
        // 
        // label22
        // 
        this.label22.Font = new System.Drawing.Font(StringTable.LookupString(130653844), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label22.ForeColor = System.Drawing.Color.Red;
        this.label22.Location = new System.Drawing.Point(20, 115);
        this.label22.Name = StringTable.LookupString(130554760);
        this.label22.Size = new System.Drawing.Size(357, 114);
        this.label22.TabIndex = 12;
        this.label22.Text = resources.GetString(StringTable.LookupString(130554814));
        // 
        // label15
        // 
        this.label15.AutoSize = true;
        this.label15.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label15.Location = new System.Drawing.Point(18, 97);
        this.label15.Name = StringTable.LookupString(130554795);
        this.label15.Size = new System.Drawing.Size(260, 13);
        this.label15.TabIndex = 11;
        this.label15.Text = StringTable.LookupString(130554713);
        // 
        // LevelCombo
        // 
        this.LevelCombo.FormattingEnabled = true;
        this.LevelCombo.Items.AddRange(new object[] {
        StringTable.LookupString(130622028),
        StringTable.LookupString(130622076),
        StringTable.LookupString(130668859),
        StringTable.LookupString(130622060),
        StringTable.LookupString(130621982),
        StringTable.LookupString(130621960)});
        this.LevelCombo.Location = new System.Drawing.Point(103, 40);
        this.LevelCombo.Name = StringTable.LookupString(130554728);
        this.LevelCombo.Size = new System.Drawing.Size(76, 21);
        this.LevelCombo.TabIndex = 10;
        this.LevelCombo.SelectedIndexChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // label16
        // 
        this.label16.AutoSize = true;
        this.label16.Location = new System.Drawing.Point(181, 43);
        this.label16.Name = StringTable.LookupString(130554627);
        this.label16.Size = new System.Drawing.Size(50, 13);
        this.label16.TabIndex = 9;
        this.label16.Text = StringTable.LookupString(130554673);
        // 
        // label17
        // 
        this.label17.AutoSize = true;
        this.label17.Location = new System.Drawing.Point(16, 42);
        this.label17.Name = StringTable.LookupString(130636767);
        this.label17.Size = new System.Drawing.Size(78, 13);
        this.label17.TabIndex = 8;
        this.label17.Text = StringTable.LookupString(130554657);
        // 
        // InternalTestSocketCB
        // 
        this.InternalTestSocketCB.AutoSize = true;
        this.InternalTestSocketCB.Location = new System.Drawing.Point(237, 37);
        this.InternalTestSocketCB.Name = StringTable.LookupString(130555103);
        this.InternalTestSocketCB.Size = new System.Drawing.Size(121, 17);
        this.InternalTestSocketCB.TabIndex = 5;
        this.InternalTestSocketCB.Text = StringTable.LookupString(130555133);
        this.InternalTestSocketCB.UseVisualStyleBackColor = true;
        this.InternalTestSocketCB.Visible = false;
        // 
        // SocketDisabledCB
        // 
        this.SocketDisabledCB.AutoSize = true;
        this.SocketDisabledCB.Location = new System.Drawing.Point(16, 67);
        this.SocketDisabledCB.Name = StringTable.LookupString(130555031);
        this.SocketDisabledCB.Size = new System.Drawing.Size(121, 17);
        this.SocketDisabledCB.TabIndex = 4;
        this.SocketDisabledCB.Text = StringTable.LookupString(130555018);
        this.SocketDisabledCB.UseVisualStyleBackColor = true;
        this.SocketDisabledCB.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // DataPathBtn
        // 
        this.DataPathBtn.Location = new System.Drawing.Point(352, 14);
        this.DataPathBtn.Name = StringTable.LookupString(130555042);
        this.DataPathBtn.Size = new System.Drawing.Size(29, 23);
        this.DataPathBtn.TabIndex = 2;
        this.DataPathBtn.Text = StringTable.LookupString(130554837);
        this.DataPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.DataPathBtn.UseVisualStyleBackColor = true;
        this.DataPathBtn.Click += new System.EventHandler(this.OnDataPathBrowse);
        // 
        // DataPathTB
        // 
        this.DataPathTB.Location = new System.Drawing.Point(103, 16);
        this.DataPathTB.Name = StringTable.LookupString(130554963);
        this.DataPathTB.Size = new System.Drawing.Size(245, 20);
        this.DataPathTB.TabIndex = 1;
        this.DataPathTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.ForeColor = System.Drawing.Color.Red;
        this.label3.Location = new System.Drawing.Point(238, 55);
        this.label3.Name = StringTable.LookupString(130672029);
        this.label3.Size = new System.Drawing.Size(223, 13);
        this.label3.TabIndex = 0;
        this.label3.Text = StringTable.LookupString(130554958);
        this.label3.Visible = false;
        // 
        // label10
        // 
        this.label10.AutoSize = true;
        this.label10.ForeColor = System.Drawing.Color.Red;
        this.label10.Location = new System.Drawing.Point(136, 68);
        this.label10.Name = StringTable.LookupString(130658239);
        this.label10.Size = new System.Drawing.Size(248, 13);
        this.label10.TabIndex = 0;
        this.label10.Text = StringTable.LookupString(130554887);
        // 
        // DataPathL
        // 
        this.DataPathL.AutoSize = true;
        this.DataPathL.Location = new System.Drawing.Point(16, 18);
        this.DataPathL.Name = StringTable.LookupString(130615258);
        this.DataPathL.Size = new System.Drawing.Size(86, 13);
        this.DataPathL.TabIndex = 0;
        this.DataPathL.Text = StringTable.LookupString(130555353);
        // 
        // InternalDataGroup
        // 
        this.InternalDataGroup.Controls.Add(this.InternalPortPathBtn);
        this.InternalDataGroup.Controls.Add(this.InternalPortPathTB);
        this.InternalDataGroup.Controls.Add(this.InternalPortPathL);
        this.InternalDataGroup.Location = new System.Drawing.Point(818, 275);
        this.InternalDataGroup.Name = StringTable.LookupString(130555383);
        this.InternalDataGroup.Size = new System.Drawing.Size(383, 42);
        this.InternalDataGroup.TabIndex = 0;
        this.InternalDataGroup.TabStop = false;
        // 
        // InternalPortPathBtn
        // 
        this.InternalPortPathBtn.Location = new System.Drawing.Point(352, 14);
        this.InternalPortPathBtn.Name = StringTable.LookupString(130555373);
        this.InternalPortPathBtn.Size = new System.Drawing.Size(29, 23);
        this.InternalPortPathBtn.TabIndex = 2;
        this.InternalPortPathBtn.Text = StringTable.LookupString(130554837);
        this.InternalPortPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.InternalPortPathBtn.UseVisualStyleBackColor = true;
        this.InternalPortPathBtn.Click += new System.EventHandler(this.OnInternalPortPathBrowse);
        // 
        // InternalPortPathTB
        // 
        this.InternalPortPathTB.Location = new System.Drawing.Point(104, 16);
        this.InternalPortPathTB.Name = StringTable.LookupString(130555290);
        this.InternalPortPathTB.Size = new System.Drawing.Size(244, 20);
        this.InternalPortPathTB.TabIndex = 1;
        this.InternalPortPathTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // InternalPortPathL
        // 
        this.InternalPortPathL.AutoSize = true;
        this.InternalPortPathL.Location = new System.Drawing.Point(16, 18);
        this.InternalPortPathL.Name = StringTable.LookupString(130615198);
        this.InternalPortPathL.Size = new System.Drawing.Size(62, 13);
        this.InternalPortPathL.TabIndex = 0;
        this.InternalPortPathL.Text = StringTable.LookupString(130555314);
        // 
        // SocketGroup
        // 
        this.SocketGroup.Controls.Add(this.ConnectStatusL);
        this.SocketGroup.Controls.Add(this.ConnectPathBtn);
        this.SocketGroup.Controls.Add(this.ConnectPathTB);
        this.SocketGroup.Controls.Add(this.ConnectInfoL);
        this.SocketGroup.Controls.Add(this.ConnectPathL);
        this.SocketGroup.Controls.Add(this.ConnectBtn);
        this.SocketGroup.Controls.Add(this.ConnectEnableCB);
        this.SocketGroup.Location = new System.Drawing.Point(820, 157);
        this.SocketGroup.Name = StringTable.LookupString(130555308);
        this.SocketGroup.Size = new System.Drawing.Size(383, 105);
        this.SocketGroup.TabIndex = 1;
        this.SocketGroup.TabStop = false;
        this.SocketGroup.Visible = false;
        // 
        // ConnectStatusL
        // 
        this.ConnectStatusL.AutoSize = true;
        this.ConnectStatusL.Location = new System.Drawing.Point(318, 21);
        this.ConnectStatusL.Name = StringTable.LookupString(130555206);
        this.ConnectStatusL.Size = new System.Drawing.Size(41, 13);
        this.ConnectStatusL.TabIndex = 6;
        this.ConnectStatusL.Text = StringTable.LookupString(130555248);
        // 
        // ConnectPathBtn
        // 
        this.ConnectPathBtn.Location = new System.Drawing.Point(352, 38);
        this.ConnectPathBtn.Name = StringTable.LookupString(130555238);
        this.ConnectPathBtn.Size = new System.Drawing.Size(29, 23);
        this.ConnectPathBtn.TabIndex = 5;
        this.ConnectPathBtn.Text = StringTable.LookupString(130554837);
        this.ConnectPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.ConnectPathBtn.UseVisualStyleBackColor = true;
        this.ConnectPathBtn.Click += new System.EventHandler(this.OnConnectPathBrowse);
        // 
        // ConnectPathTB
        // 
        this.ConnectPathTB.Location = new System.Drawing.Point(139, 41);
        this.ConnectPathTB.Name = StringTable.LookupString(130555166);
        this.ConnectPathTB.Size = new System.Drawing.Size(209, 20);
        this.ConnectPathTB.TabIndex = 4;
        this.ConnectPathTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // ConnectInfoL
        // 
        this.ConnectInfoL.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.ConnectInfoL.Location = new System.Drawing.Point(16, 66);
        this.ConnectInfoL.Name = StringTable.LookupString(130636400);
        this.ConnectInfoL.Size = new System.Drawing.Size(361, 36);
        this.ConnectInfoL.TabIndex = 3;
        this.ConnectInfoL.Text = StringTable.LookupString(130555190);
        // 
        // ConnectPathL
        // 
        this.ConnectPathL.AutoSize = true;
        this.ConnectPathL.Location = new System.Drawing.Point(16, 43);
        this.ConnectPathL.Name = StringTable.LookupString(130636773);
        this.ConnectPathL.Size = new System.Drawing.Size(86, 13);
        this.ConnectPathL.TabIndex = 3;
        this.ConnectPathL.Text = StringTable.LookupString(130656910);
        // 
        // ConnectBtn
        // 
        this.ConnectBtn.BackColor = System.Drawing.Color.Gold;
        this.ConnectBtn.Location = new System.Drawing.Point(233, 15);
        this.ConnectBtn.Margin = new System.Windows.Forms.Padding(2);
        this.ConnectBtn.Name = StringTable.LookupString(130555626);
        this.ConnectBtn.Size = new System.Drawing.Size(75, 23);
        this.ConnectBtn.TabIndex = 2;
        this.ConnectBtn.Text = StringTable.LookupString(130558060);
        this.ConnectBtn.UseVisualStyleBackColor = false;
        this.ConnectBtn.Click += new System.EventHandler(this.OnConnectClick);
        // 
        // ConnectEnableCB
        // 
        this.ConnectEnableCB.AutoSize = true;
        this.ConnectEnableCB.Location = new System.Drawing.Point(17, 18);
        this.ConnectEnableCB.Name = StringTable.LookupString(130555521);
        this.ConnectEnableCB.Size = new System.Drawing.Size(121, 17);
        this.ConnectEnableCB.TabIndex = 0;
        this.ConnectEnableCB.Text = StringTable.LookupString(130555580);
        this.ConnectEnableCB.UseVisualStyleBackColor = true;
        this.ConnectEnableCB.CheckedChanged += new System.EventHandler(this.OnConnectEnableCheckChange);
        // 
        // GeneralGroup
        // 
        this.GeneralGroup.Controls.Add(this.GeneralOptionCB);
        this.GeneralGroup.Location = new System.Drawing.Point(818, 337);
        this.GeneralGroup.Name = StringTable.LookupString(130555476);
        this.GeneralGroup.Size = new System.Drawing.Size(383, 42);
        this.GeneralGroup.TabIndex = 2;
        this.GeneralGroup.TabStop = false;
        // 
        // GeneralOptionCB
        // 
        this.GeneralOptionCB.AutoSize = true;
        this.GeneralOptionCB.Location = new System.Drawing.Point(18, 18);
        this.GeneralOptionCB.Name = StringTable.LookupString(130555456);
        this.GeneralOptionCB.Size = new System.Drawing.Size(120, 17);
        this.GeneralOptionCB.TabIndex = 0;
        this.GeneralOptionCB.Text = StringTable.LookupString(130555493);
        this.GeneralOptionCB.UseVisualStyleBackColor = true;
        this.GeneralOptionCB.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // DebugGroup
        // 
        this.DebugGroup.Controls.Add(this.label26);
        this.DebugGroup.Controls.Add(this.label18);
        this.DebugGroup.Controls.Add(this.label19);
        this.DebugGroup.Controls.Add(this.label20);
        this.DebugGroup.Controls.Add(this.label21);
        this.DebugGroup.Controls.Add(this.label13);
        this.DebugGroup.Controls.Add(this.label25);
        this.DebugGroup.Controls.Add(this.LogDataExtrasCB);
        this.DebugGroup.Controls.Add(this.LogDataPathBtn);
        this.DebugGroup.Controls.Add(this.StrictCallsUserNameTB);
        this.DebugGroup.Controls.Add(this.StrictCallsPasswordTB);
        this.DebugGroup.Controls.Add(this.StrictCallsExchangeCodeTB);
        this.DebugGroup.Controls.Add(this.LogDataPathTB);
        this.DebugGroup.Controls.Add(this.LogDataPathL);
        this.DebugGroup.Controls.Add(this.UseLogDataFilesCB);
        this.DebugGroup.Location = new System.Drawing.Point(415, 22);
        this.DebugGroup.Name = StringTable.LookupString(130555421);
        this.DebugGroup.Size = new System.Drawing.Size(383, 310);
        this.DebugGroup.TabIndex = 3;
        this.DebugGroup.TabStop = false;
        this.DebugGroup.Visible = false;
        // 
        // label26
        // 
        this.label26.Font = new System.Drawing.Font(StringTable.LookupString(130653844), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label26.ForeColor = System.Drawing.Color.Red;
        this.label26.Location = new System.Drawing.Point(18, 202);
        this.label26.Name = StringTable.LookupString(130555444);
        this.label26.Size = new System.Drawing.Size(357, 106);
        this.label26.TabIndex = 12;
        this.label26.Text = resources.GetString(StringTable.LookupString(130555450));
        // 
        // label18
        // 
        this.label18.AutoSize = true;
        this.label18.Location = new System.Drawing.Point(46, 160);
        this.label18.Name = StringTable.LookupString(130555863);
        this.label18.Size = new System.Drawing.Size(44, 13);
        this.label18.TabIndex = 11;
        this.label18.Text = StringTable.LookupString(130555845);
        // 
        // label19
        // 
        this.label19.AutoSize = true;
        this.label19.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label19.Location = new System.Drawing.Point(16, 184);
        this.label19.Name = StringTable.LookupString(130555850);
        this.label19.Size = new System.Drawing.Size(224, 13);
        this.label19.TabIndex = 11;
        this.label19.Text = StringTable.LookupString(130555896);
        // 
        // label20
        // 
        this.label20.AutoSize = true;
        this.label20.Location = new System.Drawing.Point(45, 138);
        this.label20.Name = StringTable.LookupString(130555789);
        this.label20.Size = new System.Drawing.Size(59, 13);
        this.label20.TabIndex = 11;
        this.label20.Text = StringTable.LookupString(130555827);
        // 
        // label21
        // 
        this.label21.AutoSize = true;
        this.label21.Location = new System.Drawing.Point(46, 118);
        this.label21.Name = StringTable.LookupString(130555810);
        this.label21.Size = new System.Drawing.Size(39, 13);
        this.label21.TabIndex = 11;
        this.label21.Text = StringTable.LookupString(130555728);
        // 
        // label13
        // 
        this.label13.AutoSize = true;
        this.label13.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label13.Location = new System.Drawing.Point(16, 99);
        this.label13.Name = StringTable.LookupString(130636776);
        this.label13.Size = new System.Drawing.Size(85, 13);
        this.label13.TabIndex = 10;
        this.label13.Text = StringTable.LookupString(130555718);
        // 
        // label25
        // 
        this.label25.AutoSize = true;
        this.label25.ForeColor = System.Drawing.Color.Red;
        this.label25.Location = new System.Drawing.Point(120, 71);
        this.label25.Name = StringTable.LookupString(130555773);
        this.label25.Size = new System.Drawing.Size(177, 13);
        this.label25.TabIndex = 9;
        this.label25.Text = StringTable.LookupString(130555747);
        // 
        // LogDataExtrasCB
        // 
        this.LogDataExtrasCB.AutoSize = true;
        this.LogDataExtrasCB.Checked = true;
        this.LogDataExtrasCB.CheckState = System.Windows.Forms.CheckState.Checked;
        this.LogDataExtrasCB.Location = new System.Drawing.Point(17, 69);
        this.LogDataExtrasCB.Name = StringTable.LookupString(130555703);
        this.LogDataExtrasCB.Size = new System.Drawing.Size(96, 17);
        this.LogDataExtrasCB.TabIndex = 8;
        this.LogDataExtrasCB.Text = StringTable.LookupString(130555689);
        this.LogDataExtrasCB.UseVisualStyleBackColor = true;
        this.LogDataExtrasCB.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // LogDataPathBtn
        // 
        this.LogDataPathBtn.Location = new System.Drawing.Point(352, 38);
        this.LogDataPathBtn.Name = StringTable.LookupString(130552004);
        this.LogDataPathBtn.Size = new System.Drawing.Size(29, 23);
        this.LogDataPathBtn.TabIndex = 5;
        this.LogDataPathBtn.Text = StringTable.LookupString(130554837);
        this.LogDataPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.LogDataPathBtn.UseVisualStyleBackColor = true;
        this.LogDataPathBtn.Click += new System.EventHandler(this.OnLogDataPathBrowse);
        // 
        // StrictCallsUserNameTB
        // 
        this.StrictCallsUserNameTB.Location = new System.Drawing.Point(139, 134);
        this.StrictCallsUserNameTB.Name = StringTable.LookupString(130552062);
        this.StrictCallsUserNameTB.Size = new System.Drawing.Size(138, 20);
        this.StrictCallsUserNameTB.TabIndex = 4;
        this.StrictCallsUserNameTB.Text = StringTable.LookupString(130551957);
        this.StrictCallsUserNameTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // StrictCallsPasswordTB
        // 
        this.StrictCallsPasswordTB.Location = new System.Drawing.Point(139, 155);
        this.StrictCallsPasswordTB.Name = StringTable.LookupString(130551966);
        this.StrictCallsPasswordTB.Size = new System.Drawing.Size(138, 20);
        this.StrictCallsPasswordTB.TabIndex = 4;
        this.StrictCallsPasswordTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // StrictCallsExchangeCodeTB
        // 
        this.StrictCallsExchangeCodeTB.Location = new System.Drawing.Point(139, 113);
        this.StrictCallsExchangeCodeTB.Name = StringTable.LookupString(130551947);
        this.StrictCallsExchangeCodeTB.Size = new System.Drawing.Size(138, 20);
        this.StrictCallsExchangeCodeTB.TabIndex = 4;
        this.StrictCallsExchangeCodeTB.Text = StringTable.LookupString(130551957);
        this.StrictCallsExchangeCodeTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // LogDataPathTB
        // 
        this.LogDataPathTB.Location = new System.Drawing.Point(139, 41);
        this.LogDataPathTB.Name = StringTable.LookupString(130656740);
        this.LogDataPathTB.Size = new System.Drawing.Size(209, 20);
        this.LogDataPathTB.TabIndex = 4;
        this.LogDataPathTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // LogDataPathL
        // 
        this.LogDataPathL.AutoSize = true;
        this.LogDataPathL.Location = new System.Drawing.Point(14, 44);
        this.LogDataPathL.Name = StringTable.LookupString(130551973);
        this.LogDataPathL.Size = new System.Drawing.Size(100, 13);
        this.LogDataPathL.TabIndex = 3;
        this.LogDataPathL.Text = StringTable.LookupString(130656650);
        // 
        // UseLogDataFilesCB
        // 
        this.UseLogDataFilesCB.AutoSize = true;
        this.UseLogDataFilesCB.Location = new System.Drawing.Point(17, 18);
        this.UseLogDataFilesCB.Name = StringTable.LookupString(130551890);
        this.UseLogDataFilesCB.Size = new System.Drawing.Size(161, 17);
        this.UseLogDataFilesCB.TabIndex = 0;
        this.UseLogDataFilesCB.Text = StringTable.LookupString(130656583);
        this.UseLogDataFilesCB.UseVisualStyleBackColor = true;
        this.UseLogDataFilesCB.CheckedChanged += new System.EventHandler(this.OnLogDataCheckBox);
        // 
        // SocketGroup2
        // 
        this.SocketGroup2.Controls.Add(this.DataPortFindBtn);
        this.SocketGroup2.Controls.Add(this.label12);
        this.SocketGroup2.Controls.Add(this.DataPortEnableCB);
        this.SocketGroup2.Controls.Add(this.DataPortPathBtn);
        this.SocketGroup2.Controls.Add(this.DataPortPathTB);
        this.SocketGroup2.Controls.Add(this.label14);
        this.SocketGroup2.Location = new System.Drawing.Point(820, 11);
        this.SocketGroup2.Name = StringTable.LookupString(130551922);
        this.SocketGroup2.Size = new System.Drawing.Size(383, 133);
        this.SocketGroup2.TabIndex = 4;
        this.SocketGroup2.TabStop = false;
        this.SocketGroup2.Visible = false;
        // 
        // DataPortFindBtn
        // 
        this.DataPortFindBtn.Location = new System.Drawing.Point(139, 33);
        this.DataPortFindBtn.Name = StringTable.LookupString(130551828);
        this.DataPortFindBtn.Size = new System.Drawing.Size(104, 22);
        this.DataPortFindBtn.TabIndex = 5;
        this.DataPortFindBtn.Text = StringTable.LookupString(130554874);
        this.DataPortFindBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.DataPortFindBtn.UseVisualStyleBackColor = true;
        this.DataPortFindBtn.Click += new System.EventHandler(this.OnDataPortPathBrowse);
        // 
        // label12
        // 
        this.label12.ForeColor = System.Drawing.Color.Red;
        this.label12.Location = new System.Drawing.Point(18, 85);
        this.label12.Name = StringTable.LookupString(130555248);
        this.label12.Size = new System.Drawing.Size(360, 36);
        this.label12.TabIndex = 4;
        this.label12.Text = StringTable.LookupString(130551819);
        // 
        // DataPortEnableCB
        // 
        this.DataPortEnableCB.AutoSize = true;
        this.DataPortEnableCB.Location = new System.Drawing.Point(18, 23);
        this.DataPortEnableCB.Name = StringTable.LookupString(130552194);
        this.DataPortEnableCB.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.DataPortEnableCB.Size = new System.Drawing.Size(118, 17);
        this.DataPortEnableCB.TabIndex = 3;
        this.DataPortEnableCB.Text = StringTable.LookupString(130634555);
        this.DataPortEnableCB.UseVisualStyleBackColor = true;
        this.DataPortEnableCB.CheckedChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // DataPortPathBtn
        // 
        this.DataPortPathBtn.Location = new System.Drawing.Point(242, 33);
        this.DataPortPathBtn.Name = StringTable.LookupString(130552230);
        this.DataPortPathBtn.Size = new System.Drawing.Size(134, 22);
        this.DataPortPathBtn.TabIndex = 2;
        this.DataPortPathBtn.Text = StringTable.LookupString(130634588);
        this.DataPortPathBtn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.DataPortPathBtn.UseVisualStyleBackColor = true;
        this.DataPortPathBtn.Click += new System.EventHandler(this.OnDataPortProviderClick);
        // 
        // DataPortPathTB
        // 
        this.DataPortPathTB.Location = new System.Drawing.Point(104, 58);
        this.DataPortPathTB.Name = StringTable.LookupString(130552131);
        this.DataPortPathTB.Size = new System.Drawing.Size(273, 20);
        this.DataPortPathTB.TabIndex = 1;
        this.DataPortPathTB.TextChanged += new System.EventHandler(this.OnTextBoxChanged);
        // 
        // label14
        // 
        this.label14.AutoSize = true;
        this.label14.Location = new System.Drawing.Point(15, 61);
        this.label14.Name = StringTable.LookupString(130552191);
        this.label14.Size = new System.Drawing.Size(84, 13);
        this.label14.TabIndex = 0;
        this.label14.Text = StringTable.LookupString(130634602);
        // 
        // SetupPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.SocketGroup2);
        this.Controls.Add(this.DebugGroup);
        this.Controls.Add(this.GeneralGroup);
        this.Controls.Add(this.SocketGroup);
        this.Controls.Add(this.ExternalDataGroup);
        this.Controls.Add(this.InternalDataGroup);
        this.Controls.Add(this.NinjaTraderGroup);
        this.Name = StringTable.LookupString(130552173);
        this.Size = new System.Drawing.Size(1219, 667);
        this.NinjaTraderGroup.ResumeLayout(false);
        this.NinjaTraderGroup.PerformLayout();
        this.ExternalDataGroup.ResumeLayout(false);
        this.ExternalDataGroup.PerformLayout();
        this.InternalDataGroup.ResumeLayout(false);
        this.InternalDataGroup.PerformLayout();
        this.SocketGroup.ResumeLayout(false);
        this.SocketGroup.PerformLayout();
        this.GeneralGroup.ResumeLayout(false);
        this.GeneralGroup.PerformLayout();
        this.DebugGroup.ResumeLayout(false);
        this.DebugGroup.PerformLayout();
        this.SocketGroup2.ResumeLayout(false);
        this.SocketGroup2.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

    /// <summary>Handles a command sent to this settings panel.</summary>
    /// <param name="kind">The kind of command.</param>
    /// <param name="command">The command value.</param>
    /// <param name="sender">The sending object, can be null</param>
    /// <param name="param">Additional object, can be null</param>
    /// <returns>The command result</returns>
    public override object HandleFeedCommand(EventKind kind, int command, object sender, object param)
    {
        object obj = null;
        string enterMessage = StringTable.LookupString(130552068);
        Logger.WriteMessage(LogLevel.Debug, enterMessage, new object[] { kind });

        switch (kind)
        {
            case EventKind.UIInternal:
                obj = LocalUIInternalCommand(command, param);
                break;
            case EventKind.GetData:
                ResultKind resultKind = (ResultKind)command;
                if (resultKind == ResultKind.IsDirty)
                {
                    obj = Dirty;
                }
                break;
        }

        string leaveMessage = StringTable.LookupString(130552106);
        Logger.WriteMessage(LogLevel.Debug, leaveMessage, new object[] { kind });

        return obj;
    }

    object LocalUIInternalCommand(int iCommand, object param)
    {
        object result = null;
        ActionKind item = (ActionKind)iCommand;
        switch (item)
        {
            case ActionKind.Ok:
                result = RecordConfigurationSettings();
                break;
            case ActionKind.Cancel:
                result = true;
                break;
            case ActionKind.Apply:
                result = RecordConfigurationSettings();
                break;
            case ActionKind.Validate:
                result = VerifyConfigurationSettings();
                break;
        }

        return result;
    }

    /// <summary>Loads the configuration settings into the controls.</summary>
    /// <returns>true if default values were applied.</returns>
    private bool GetConfigurationSettings()
    {
        bool useDefaults = false;
        this.NinjaTraderPathTB.Text = AccountProvider.GetTokenB();
        this.UseStrictCallsCB.Checked = AccountProvider.GetFlagI();
        this.NinjaTraderFileTB.Text = AccountProvider.GetTokenD();
        this.AccountUseLayaways.Checked = AccountProvider.GetFlagJ();
        this.AccountUseCallsCB.Checked = AccountProvider.GetFlagK();
        this.GeneralOptionCB.Checked = AccountProvider.GetFlagR();

        if (ExternalDataGroup.Visible)
        {
            this.LevelCombo.SelectedItem = AccountProvider.GetLevelSetting().ToString();
            this.SocketDisabledCB.Checked = AccountProvider.GetFlagN();
            this.InternalTestSocketCB.Checked = AccountProvider.GetFlagO();
        }

        if (DebugGroup.Visible)
        {
            string path = AccountProvider.GetStringC();
            this.StrictCallsPasswordTB.Text = ClientTag.GetProductFolder();

            if (string.IsNullOrEmpty(path))
            {
                path = ConfigStore2.GetFolderPath();

                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    string folderName = IntegrityChecker.GetFolderName();
                    string outPath = Path.Combine(path, StringTable.LookupString(130558841));
                    outPath = Path.Combine(outPath, folderName);

                    if (!Directory.Exists(outPath))
                    {
                        Directory.CreateDirectory(outPath);
                    }

                    this.LogDataPathTB.Text = path;
                    useDefaults = true;
                }
            }
            else
            {
                this.LogDataPathTB.Text = path;
            }

            this.UseLogDataFilesCB.Checked = AccountProvider.GetFlagL();
            this.LogDataExtrasCB.Checked = AccountProvider.GetFlagM();
        }

        if (SocketGroup2.Visible)
        {
            this.DataPortPathTB.Text = AccountProvider.GetStringJ();
            this.DataPortEnableCB.Checked = AccountProvider.GetFlagS();
        }

        this.DataPathTB.Text = AccountProvider.GetStringE();
        this.InternalPortPathTB.Text = AccountProvider.GetStringD();
        bool connectEnabled = AccountProvider.GetFlagQ();
        this.ConnectEnableCB.Checked = connectEnabled;

        EventRouter.CallMainForm(EventKind.GetUIResource, 0, this, null);
        string mode = AccountProvider.GetStringH();

        if (string.Compare(mode, StringTable.LookupString(130563706), true) == 0)
        {
            this.ConnectBtn.Text = StringTable.LookupString(130548924);
            this.ConnectStatusL.Text = StringTable.LookupString(130552571);
            this.ConnectStatusL.BackColor = System.Drawing.Color.Green;
        }
        else
        {
            this.ConnectBtn.Text = StringTable.LookupString(130558060);
            this.ConnectStatusL.Text = StringTable.LookupString(130552553);
            this.ConnectStatusL.BackColor = System.Drawing.Color.OrangeRed;
        }

        if (!ConnectEnableCB.Checked)
        {
            this.ConnectBtn.Visible = false;
            this.ConnectStatusL.Visible = false;
        }

        string text = AccountProvider.GetStringI();
        this.ConnectPathTB.Text = text;
        return useDefaults;
    }

    bool VerifyConfigurationSettings()
    {
        // check for path settings
        bool checkResult = true;
        string msg = string.Empty;

        if (NinjaTraderGroup.Visible && !string.IsNullOrEmpty(NinjaTraderPathTB.Text))
        {
            string checkFile = Path.Combine(NinjaTraderPathTB.Text, StringTable.LookupString(130552479));

            if (!File.Exists(checkFile))
            {
                msg = NinjaTraderPathTB.Text + StringTable.LookupString(130552500);
            }
            if (!File.Exists(NinjaTraderFileTB.Text))
            {
                msg = msg + NinjaTraderFileTB.Text + StringTable.LookupString(130552409);
            }
        }

        if (msg.Length > 0)
        {
            checkResult = false;
            MessageBox.Show(this, msg, StringTable.LookupString(130554364), System.Windows.Forms.MessageBoxButtons.OK);
        }

        if (ExternalDataGroup.Visible && !Directory.Exists(DataPathTB.Text))
        {
            MessageBox.Show(StringTable.LookupString(130552439) + DataPathTB.Text + StringTable.LookupString(130552337));
            checkResult = false;
        }

        return checkResult;
    }

    bool RecordConfigurationSettings()
    {
        // record configuration data
        if (Dirty)
        {
            if (NinjaTraderGroup.Visible)
            {
                List<string> accs = EventRouter.CallMainForm(EventKind.GetPluginDbList, -1, this, null) as List<string>;
                string traderPath = NinjaTraderPathTB.Text;

                if (traderPath != null && traderPath.EndsWith(StringTable.LookupString(130552334)))
                {
                    traderPath = traderPath.Substring(0, traderPath.Length - 1);
                }

                if (accs != null && accs.Count > 0)
                {
                    foreach (string acc in accs)
                    {
                        string db = acc;

                        if (db != null && db.EndsWith(StringTable.LookupString(130552334)))
                        {
                            db = db.Substring(0, db.Length - 1);
                        }

                        if (string.Compare(traderPath, db, true) == 0)
                        {
                            MessageBox.Show(traderPath + StringTable.LookupString(130552374), StringTable.LookupString(130620167));
                            return true;
                        }
                    }
                }
            }

            AccountProvider.SaveTokenPair(NinjaTraderPathTB.Text);
            AccountProvider.SaveTokenPairAlt(NinjaTraderFileTB.Text);
            AccountProvider.SaveFlagJWithTokens(AccountUseLayaways.Checked);
            AccountProvider.SetFlagK(AccountUseCallsCB.Checked);
            AccountProvider.SetFlagI(UseStrictCallsCB.Checked);
            AccountProvider.SetStringD(InternalPortPathTB.Text);
            AccountProvider.SetFlagQ(ConnectEnableCB.Checked);
            AccountProvider.SetStringI(ConnectPathTB.Text);
            AccountProvider.SetFlagR(GeneralOptionCB.Checked);

            if (ExternalDataGroup.Visible)
            {
                AccountProvider.SetStringE(DataPathTB.Text);
                AccountProvider.SetFlagN(SocketDisabledCB.Checked);
                AccountProvider.SetFlagO(InternalTestSocketCB.Checked);

                int level = 1;

                if (LevelCombo.SelectedItem != null && !int.TryParse(LevelCombo.SelectedItem.ToString(), out level))
                {
                    level = 1;
                }

                AccountProvider.SetLevelSetting(level);
            }

            if (SocketGroup2.Visible)
            {
                AccountProvider.SetStringJ(DataPortPathTB.Text);
                AccountProvider.SetFlagS(DataPortEnableCB.Checked);
            }

            if (DebugGroup.Visible)
            {
                string previousPath = AccountProvider.GetStringC();
                bool dataEnable = UseLogDataFilesCB.Checked;
                string dataPath = LogDataPathTB.Text;

                if (!Directory.Exists(dataPath))
                {
                    MessageBox.Show(StringTable.LookupString(130552722) + dataPath + StringTable.LookupString(130562420), StringTable.LookupString(130552752));
                    dataEnable = false;
                    dataPath = string.Empty;
                }

                AccountProvider.SetFlagL(dataEnable);
                AccountProvider.SetStringC(dataPath);
                AccountProvider.SetCountSetting(3);
                AccountProvider.SetFlagM(LogDataExtrasCB.Checked);

                if (!string.IsNullOrEmpty(previousPath) && string.Compare(previousPath, dataPath, true) != 0)
                {
                    MessageBox.Show(StringTable.LookupString(130552747), StringTable.LookupString(130552599));
                }

                if (dataEnable)
                {
                    string folderName = IntegrityChecker.GetFolderName();
                    dataPath = Path.Combine(dataPath, StringTable.LookupString(130558841));
                    dataPath = Path.Combine(dataPath, folderName);

                    if (!Directory.Exists(dataPath))
                    {
                        Directory.CreateDirectory(dataPath);
                    }
                }
            }

            Dirty = false;
        }

        return true;
    }

    void OnTextBoxChanged(object sender, System.EventArgs e)
    {
        if (!SocketDisabledCB.Checked)
        {
            InternalTestSocketCB.Checked = false;
        }

        Dirty = true;
        host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Changed, this, sender);
    }

    void OnNT7UpdatePath(object sender, System.EventArgs e)
    {
        OpenFileDialog FileDialog = new OpenFileDialog();
        FileDialog.Filter = StringTable.LookupString(130637499);
        FileDialog.InitialDirectory = StringTable.LookupString(130637414);
        FileDialog.Title = StringTable.LookupString(130637416);
        FileDialog.CheckFileExists = true;
        FileDialog.Multiselect = false;

        if (FileDialog.ShowDialog() == DialogResult.OK)
        {
            string path = FileDialog.FileName;
            path = Path.GetDirectoryName(path);
            NinjaTraderPathTB.Text = path;
            OnTextBoxChanged(this, new System.EventArgs());
        }
    }

    void OnDataPathBrowse(object sender, System.EventArgs e)
    {
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.Desktop;
        dlg.Description = StringTable.LookupString(130552624);
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            string pathName = dlg.SelectedPath;

            if (!string.IsNullOrEmpty(pathName))
            {
                DataPathTB.Text = pathName;
                OnTextBoxChanged(this, new System.EventArgs());
            }
        }
    }

    void OnDebugCheckBox(object sender, System.EventArgs e)
    {
        if (InternalTestSocketCB.Checked)
        {
            MessageBox.Show(StringTable.LookupString(130553043), StringTable.LookupString(130663925));
        }

        OnTextBoxChanged(sender, e);
    }

    void OnInternalPortPathBrowse(object sender, System.EventArgs e)
    {
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.Desktop;
        dlg.Description = StringTable.LookupString(130552976);
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            string pathName = dlg.SelectedPath;

            if (!string.IsNullOrEmpty(pathName))
            {
                InternalPortPathTB.Text = pathName;
                OnTextBoxChanged(this, new System.EventArgs());
            }
        }
    }

    void OnNTFileBrowse(object sender, System.EventArgs e)
    {
        OpenFileDialog FileDialog = new OpenFileDialog();
        FileDialog.Filter = StringTable.LookupString(130637372);
        FileDialog.InitialDirectory = StringTable.LookupString(130637414);
        FileDialog.Title = StringTable.LookupString(130637812);
        FileDialog.CheckFileExists = true;
        FileDialog.Multiselect = false;

        if (FileDialog.ShowDialog() == DialogResult.OK)
        {
            string path = FileDialog.FileName;
            NinjaTraderFileTB.Text = path;
            OnTextBoxChanged(this, new System.EventArgs());
        }
    }

    void OnConnectClick(object sender, System.EventArgs e)
    {
        if (string.Compare(ConnectBtn.Text, StringTable.LookupString(130558060), true) == 0)
        {
            if (!ProcessHelper.IsExecutableRunning(StringTable.LookupString(130552999), false))
            {
                MessageBox.Show(StringTable.LookupString(130552925), StringTable.LookupString(130620167));
                return;
            }

            object result = EventRouter.CallMainForm(EventKind.NinjaTraderCommand, 0, this, null);
            bool connected = (bool)result;

            if (connected)
            {
                EventRouter.CallMainForm(EventKind.GetUIResource, 0, this, null);
                ConnectBtn.Text = StringTable.LookupString(130548924);
                ConnectStatusL.Text = StringTable.LookupString(130552571);
                ConnectStatusL.BackColor = System.Drawing.Color.Green;
                AccountProvider.SetStringH(StringTable.LookupString(130563706));
                return;
            }
        }
        else if (string.Compare(ConnectBtn.Text, StringTable.LookupString(130548924), true) == 0)
        {
            object result = EventRouter.CallMainForm(EventKind.NinjaTraderCommand, 1, this, null);
            bool disconnected = (bool)result;

            if (disconnected)
            {
                EventRouter.CallMainForm(EventKind.GetUIResource, 0, this, null);
                ConnectBtn.Text = StringTable.LookupString(130558060);
                ConnectStatusL.BackColor = System.Drawing.Color.OrangeRed;
                ConnectStatusL.Text = StringTable.LookupString(130552553);
                AccountProvider.SetStringH(StringTable.LookupString(130563869));
            }
        }
    }

    void OnConnectEnableCheckChange(object sender, System.EventArgs e)
    {
        OnTextBoxChanged(this, new System.EventArgs());

        if (ConnectEnableCB.Checked)
        {
            ConnectBtn.Visible = true;
            ConnectStatusL.Enabled = true;
        }
        else
        {
            ConnectBtn.Visible = false;
            ConnectStatusL.Enabled = false;
        }

        OnTextBoxChanged(this, new System.EventArgs());
    }

    void OnConnectPathBrowse(object sender, System.EventArgs e)
    {
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.Desktop;
        dlg.Description = StringTable.LookupString(130552938);
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            string pathName = dlg.SelectedPath;

            if (!string.IsNullOrEmpty(pathName))
            {
                ConnectPathTB.Text = pathName;
                OnTextBoxChanged(this, new System.EventArgs());
            }
        }
    }

    void OnNTPathBrowse(object sender, System.EventArgs e)
    {
        string pathName = AppPaths.PromptForFolder();
        this.NinjaTraderPathTB.Text = pathName;
        OnTextBoxChanged(this, new System.EventArgs());
    }

    void OnLogDataPathBrowse(object sender, System.EventArgs e)
    {
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.Desktop;
        dlg.Description = StringTable.LookupString(130552892);
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            string pathName = dlg.SelectedPath;

            if (!string.IsNullOrEmpty(pathName))
            {
                string testPath = Path.Combine(pathName, StringTable.LookupString(130558841));

                if (Directory.Exists(testPath))
                {
                    LogDataPathTB.Text = pathName;
                    OnTextBoxChanged(this, new System.EventArgs());
                    return;
                }

                MessageBox.Show(StringTable.LookupString(130553287));
            }
        }
    }

    void OnLogDataCheckBox(object sender, System.EventArgs e)
    {
        OnTextBoxChanged(this, new System.EventArgs());
    }

    void OnDataPortProviderClick(object sender, System.EventArgs e)
    {
        bool cancelled = false;
        string path = DataFolder.SelectFolder(out cancelled);

        if (!cancelled)
        {
            DataPortPathTB.Text = path;
            OnTextBoxChanged(this, new System.EventArgs());
        }
    }

    void OnDataPortPathBrowse(object sender, System.EventArgs e)
    {
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.Desktop;
        dlg.Description = StringTable.LookupString(130553244);
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            string pathName = dlg.SelectedPath;

            if (!Directory.Exists(pathName))
            {
                string testPath = Path.Combine(pathName, StringTable.LookupString(130553248));
                if (!File.Exists(testPath) && MessageBox.Show(pathName + StringTable.LookupString(130553181), StringTable.LookupString(130663925), MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
            }

            if (!string.IsNullOrEmpty(pathName))
            {
                DataPortPathTB.Text = pathName;
                OnTextBoxChanged(this, new System.EventArgs());
            }
        }
    }
}
