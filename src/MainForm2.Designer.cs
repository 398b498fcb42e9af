#pragma warning disable CS1591

sealed internal partial class MainForm2 : System.Windows.Forms.Form, IWatchlistHost, ICommandRouter
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel pnlTop;
    private System.Windows.Forms.Panel pnlBottom;
    private System.Windows.Forms.Panel pnlBottom1;
    private System.Windows.Forms.Button btnNcdexDirect;
    private System.Windows.Forms.Button btnFnoDirect;
    private System.Windows.Forms.Button btnMcxDirect;
    private System.Windows.Forms.Button btnEquity;
    private System.Windows.Forms.Button btnNinjaTrader;
    private System.Windows.Forms.Button btnZenranix;
    private System.Windows.Forms.Button btnAmibrokerTickDb;
    private System.Windows.Forms.Button btnSymbolMapping;
    private System.Windows.Forms.Panel pnlBottom2;
    private System.Windows.Forms.Label lblSeparator;
    private System.Windows.Forms.Button btnBackfill;
    private System.Windows.Forms.ComboBox cboInterval;
    private System.Windows.Forms.Label lblInterval;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.TextBox txtConsoleLog;
    private System.Windows.Forms.Button btnRegistration;
    private System.Windows.Forms.Button btnHistoryDb;
    private System.Windows.Forms.Button btnWebLink;
    private System.Windows.Forms.Button btnReports;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Button btnDroidTrader;
    private System.Windows.Forms.Button btnCurrencyDirect;
    private System.Windows.Forms.Button btnMetaTrader;
    private System.Windows.Forms.Button btnInfo;
    private System.Windows.Forms.Button btnForex;
    private System.Windows.Forms.Button btnTrading;
    private System.Windows.Forms.Button btnFontSample;
    private System.Windows.Forms.Button btnWorldMarket;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm2));
        this.pnlTop = new System.Windows.Forms.Panel();
        this.btnWorldMarket = new System.Windows.Forms.Button();
        this.btnForex = new System.Windows.Forms.Button();
        this.btnCurrencyDirect = new System.Windows.Forms.Button();
        this.lblSeparator = new System.Windows.Forms.Label();
        this.btnNcdexDirect = new System.Windows.Forms.Button();
        this.btnMetaTrader = new System.Windows.Forms.Button();
        this.btnNinjaTrader = new System.Windows.Forms.Button();
        this.btnFnoDirect = new System.Windows.Forms.Button();
        this.btnZenranix = new System.Windows.Forms.Button();
        this.btnMcxDirect = new System.Windows.Forms.Button();
        this.btnDroidTrader = new System.Windows.Forms.Button();
        this.btnAmibrokerTickDb = new System.Windows.Forms.Button();
        this.btnEquity = new System.Windows.Forms.Button();
        this.btnSymbolMapping = new System.Windows.Forms.Button();
        this.pnlBottom = new System.Windows.Forms.Panel();
        this.pnlBottom2 = new System.Windows.Forms.Panel();
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.btnFontSample = new System.Windows.Forms.Button();
        this.txtConsoleLog = new System.Windows.Forms.TextBox();
        this.pnlBottom1 = new System.Windows.Forms.Panel();
        this.btnTrading = new System.Windows.Forms.Button();
        this.btnInfo = new System.Windows.Forms.Button();
        this.btnReports = new System.Windows.Forms.Button();
        this.btnWebLink = new System.Windows.Forms.Button();
        this.btnHistoryDb = new System.Windows.Forms.Button();
        this.btnRegistration = new System.Windows.Forms.Button();
        this.btnBackfill = new System.Windows.Forms.Button();
        this.cboInterval = new System.Windows.Forms.ComboBox();
        this.lblInterval = new System.Windows.Forms.Label();
        this.imageList1 = new System.Windows.Forms.ImageList(this.components);
        this.pnlTop.SuspendLayout();
        this.pnlBottom.SuspendLayout();
        this.pnlBottom2.SuspendLayout();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        this.pnlBottom1.SuspendLayout();
        this.SuspendLayout();
        // 
        // pnlTop
        // 
        this.pnlTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pnlTop.Controls.Add(this.btnWorldMarket);
        this.pnlTop.Controls.Add(this.btnForex);
        this.pnlTop.Controls.Add(this.btnCurrencyDirect);
        this.pnlTop.Controls.Add(this.lblSeparator);
        this.pnlTop.Controls.Add(this.btnNcdexDirect);
        this.pnlTop.Controls.Add(this.btnMetaTrader);
        this.pnlTop.Controls.Add(this.btnNinjaTrader);
        this.pnlTop.Controls.Add(this.btnFnoDirect);
        this.pnlTop.Controls.Add(this.btnZenranix);
        this.pnlTop.Controls.Add(this.btnMcxDirect);
        this.pnlTop.Controls.Add(this.btnDroidTrader);
        this.pnlTop.Controls.Add(this.btnAmibrokerTickDb);
        this.pnlTop.Controls.Add(this.btnEquity);
        this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlTop.Location = new System.Drawing.Point(0, 0);
        this.pnlTop.Name = StringTable.LookupString(130625387);
        this.pnlTop.Size = new System.Drawing.Size(984, 57);
        this.pnlTop.TabIndex = 0;
        // 
        // btnWorldMarket
        // 
        this.btnWorldMarket.Enabled = false;
        this.btnWorldMarket.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnWorldMarket.Location = new System.Drawing.Point(154, 3);
        this.btnWorldMarket.Name = StringTable.LookupString(130666133);
        this.btnWorldMarket.Size = new System.Drawing.Size(76, 48);
        this.btnWorldMarket.TabIndex = 10;
        this.btnWorldMarket.Tag = StringTable.LookupString(130640203);
        this.btnWorldMarket.Text = StringTable.LookupString(130657067);
        this.btnWorldMarket.UseVisualStyleBackColor = true;
        this.btnWorldMarket.Click += new System.EventHandler(this.OnWorldMarketClick);
        // 
        // btnForex
        // 
        this.btnForex.Enabled = false;
        this.btnForex.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnForex.Location = new System.Drawing.Point(458, 3);
        this.btnForex.Name = StringTable.LookupString(130666114);
        this.btnForex.Size = new System.Drawing.Size(76, 48);
        this.btnForex.TabIndex = 9;
        this.btnForex.Tag = StringTable.LookupString(130640259);
        this.btnForex.Text = StringTable.LookupString(130640259);
        this.btnForex.UseVisualStyleBackColor = true;
        this.btnForex.Click += new System.EventHandler(this.OnForexClick);
        // 
        // btnCurrencyDirect
        // 
        this.btnCurrencyDirect.Enabled = false;
        this.btnCurrencyDirect.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnCurrencyDirect.Location = new System.Drawing.Point(382, 3);
        this.btnCurrencyDirect.Name = StringTable.LookupString(130621543);
        this.btnCurrencyDirect.Size = new System.Drawing.Size(76, 48);
        this.btnCurrencyDirect.TabIndex = 8;
        this.btnCurrencyDirect.Tag = StringTable.LookupString(130621457);
        this.btnCurrencyDirect.Text = StringTable.LookupString(130621457);
        this.btnCurrencyDirect.UseVisualStyleBackColor = true;
        this.btnCurrencyDirect.Click += new System.EventHandler(this.OnCurrencyDerivativesClick);
        // 
        // lblSeparator
        // 
        this.lblSeparator.BackColor = System.Drawing.Color.Red;
        this.lblSeparator.Location = new System.Drawing.Point(534, 5);
        this.lblSeparator.Name = StringTable.LookupString(130625310);
        this.lblSeparator.Size = new System.Drawing.Size(3, 45);
        this.lblSeparator.TabIndex = 7;
        // 
        // btnNcdexDirect
        // 
        this.btnNcdexDirect.Enabled = false;
        this.btnNcdexDirect.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnNcdexDirect.Location = new System.Drawing.Point(306, 3);
        this.btnNcdexDirect.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
        this.btnNcdexDirect.Name = StringTable.LookupString(130621446);
        this.btnNcdexDirect.Size = new System.Drawing.Size(76, 48);
        this.btnNcdexDirect.TabIndex = 0;
        this.btnNcdexDirect.Tag = StringTable.LookupString(130621495);
        this.btnNcdexDirect.Text = StringTable.LookupString(130621499);
        this.btnNcdexDirect.UseVisualStyleBackColor = true;
        this.btnNcdexDirect.Click += new System.EventHandler(this.OnNcdexDirectClick);
        // 
        // btnMetaTrader
        // 
        this.btnMetaTrader.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnMetaTrader.Location = new System.Drawing.Point(690, 2);
        this.btnMetaTrader.Name = StringTable.LookupString(130621638);
        this.btnMetaTrader.Size = new System.Drawing.Size(76, 48);
        this.btnMetaTrader.TabIndex = 6;
        this.btnMetaTrader.Tag = StringTable.LookupString(130621682);
        this.btnMetaTrader.Text = StringTable.LookupString(130621682);
        this.btnMetaTrader.UseVisualStyleBackColor = true;
        this.btnMetaTrader.Click += new System.EventHandler(this.OnMetaTraderClick);
        // 
        // btnNinjaTrader
        // 
        this.btnNinjaTrader.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnNinjaTrader.Location = new System.Drawing.Point(766, 2);
        this.btnNinjaTrader.Name = StringTable.LookupString(130621677);
        this.btnNinjaTrader.Size = new System.Drawing.Size(76, 48);
        this.btnNinjaTrader.TabIndex = 6;
        this.btnNinjaTrader.Tag = StringTable.LookupString(130621585);
        this.btnNinjaTrader.Text = StringTable.LookupString(130621585);
        this.btnNinjaTrader.UseVisualStyleBackColor = true;
        this.btnNinjaTrader.Click += new System.EventHandler(this.OnNinjaTraderClick);
        // 
        // btnFnoDirect
        // 
        this.btnFnoDirect.Enabled = false;
        this.btnFnoDirect.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnFnoDirect.Location = new System.Drawing.Point(77, 3);
        this.btnFnoDirect.Name = StringTable.LookupString(130621910);
        this.btnFnoDirect.Size = new System.Drawing.Size(76, 48);
        this.btnFnoDirect.TabIndex = 0;
        this.btnFnoDirect.Tag = StringTable.LookupString(130621893);
        this.btnFnoDirect.Text = StringTable.LookupString(130621938);
        this.btnFnoDirect.UseVisualStyleBackColor = true;
        this.btnFnoDirect.Click += new System.EventHandler(this.OnFnoDirectClick);
        // 
        // btnZenranix
        // 
        this.btnZenranix.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnZenranix.Location = new System.Drawing.Point(614, 3);
        this.btnZenranix.Name = StringTable.LookupString(130621571);
        this.btnZenranix.Size = new System.Drawing.Size(76, 48);
        this.btnZenranix.TabIndex = 5;
        this.btnZenranix.Tag = StringTable.LookupString(130621623);
        this.btnZenranix.Text = StringTable.LookupString(130621623);
        this.btnZenranix.UseVisualStyleBackColor = true;
        this.btnZenranix.Click += new System.EventHandler(this.OnZenranixClick);
        // 
        // btnMcxDirect
        // 
        this.btnMcxDirect.Enabled = false;
        this.btnMcxDirect.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnMcxDirect.Location = new System.Drawing.Point(230, 3);
        this.btnMcxDirect.Name = StringTable.LookupString(130621930);
        this.btnMcxDirect.Size = new System.Drawing.Size(76, 48);
        this.btnMcxDirect.TabIndex = 0;
        this.btnMcxDirect.Tag = StringTable.LookupString(130621848);
        this.btnMcxDirect.Text = StringTable.LookupString(130621848);
        this.btnMcxDirect.UseVisualStyleBackColor = true;
        this.btnMcxDirect.Click += new System.EventHandler(this.OnMcxDirectClick);
        // 
        // btnDroidTrader
        // 
        this.btnDroidTrader.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnDroidTrader.Location = new System.Drawing.Point(867, 2);
        this.btnDroidTrader.Name = StringTable.LookupString(130621832);
        this.btnDroidTrader.Size = new System.Drawing.Size(76, 48);
        this.btnDroidTrader.TabIndex = 4;
        this.btnDroidTrader.Tag = StringTable.LookupString(130621863);
        this.btnDroidTrader.Text = StringTable.LookupString(130621863);
        this.btnDroidTrader.UseVisualStyleBackColor = true;
        this.btnDroidTrader.Click += new System.EventHandler(this.OnDroidTraderClick);
        // 
        // btnAmibrokerTickDb
        // 
        this.btnAmibrokerTickDb.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnAmibrokerTickDb.Location = new System.Drawing.Point(538, 3);
        this.btnAmibrokerTickDb.Name = StringTable.LookupString(130621532);
        this.btnAmibrokerTickDb.Size = new System.Drawing.Size(76, 48);
        this.btnAmibrokerTickDb.TabIndex = 4;
        this.btnAmibrokerTickDb.Tag = StringTable.LookupString(130624841);
        this.btnAmibrokerTickDb.Text = StringTable.LookupString(130624841);
        this.btnAmibrokerTickDb.UseVisualStyleBackColor = true;
        this.btnAmibrokerTickDb.Click += new System.EventHandler(this.OnAmibrokerTickDbClick);
        // 
        // btnEquity
        // 
        this.btnEquity.Enabled = false;
        this.btnEquity.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnEquity.Location = new System.Drawing.Point(1, 3);
        this.btnEquity.Name = StringTable.LookupString(130621507);
        this.btnEquity.Size = new System.Drawing.Size(76, 48);
        this.btnEquity.TabIndex = 0;
        this.btnEquity.Tag = StringTable.LookupString(130621552);
        this.btnEquity.Text = StringTable.LookupString(130621552);
        this.btnEquity.UseVisualStyleBackColor = true;
        this.btnEquity.Click += new System.EventHandler(this.OnEquityClick);
        // 
        // btnSymbolMapping
        // 
        this.btnSymbolMapping.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnSymbolMapping.Location = new System.Drawing.Point(320, 3);
        this.btnSymbolMapping.Name = StringTable.LookupString(130621777);
        this.btnSymbolMapping.Size = new System.Drawing.Size(80, 48);
        this.btnSymbolMapping.TabIndex = 6;
        this.btnSymbolMapping.Tag = StringTable.LookupString(130621765);
        this.btnSymbolMapping.Text = StringTable.LookupString(130621809);
        this.btnSymbolMapping.UseVisualStyleBackColor = true;
        this.btnSymbolMapping.Click += new System.EventHandler(this.OnSymbolMappingClick);
        // 
        // pnlBottom
        // 
        this.pnlBottom.Controls.Add(this.pnlBottom2);
        this.pnlBottom.Controls.Add(this.pnlBottom1);
        this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlBottom.Location = new System.Drawing.Point(0, 57);
        this.pnlBottom.Name = StringTable.LookupString(130621804);
        this.pnlBottom.Size = new System.Drawing.Size(984, 488);
        this.pnlBottom.TabIndex = 1;
        // 
        // pnlBottom2
        // 
        this.pnlBottom2.Controls.Add(this.splitContainer1);
        this.pnlBottom2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlBottom2.Location = new System.Drawing.Point(0, 57);
        this.pnlBottom2.Name = StringTable.LookupString(130621715);
        this.pnlBottom2.Size = new System.Drawing.Size(984, 431);
        this.pnlBottom2.TabIndex = 3;
        // 
        // splitContainer1
        // 
        this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer1.Location = new System.Drawing.Point(0, 0);
        this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
        this.splitContainer1.Name = StringTable.LookupString(130621709);
        this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // 
        // splitContainer1.Panel1
        // 
        this.splitContainer1.Panel1.Controls.Add(this.btnFontSample);
        this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
        // 
        // splitContainer1.Panel2
        // 
        this.splitContainer1.Panel2.Controls.Add(this.txtConsoleLog);
        this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.splitContainer1.Size = new System.Drawing.Size(984, 431);
        this.splitContainer1.SplitterDistance = 326;
        this.splitContainer1.TabIndex = 0;
        // 
        // btnFontSample
        // 
        this.btnFontSample.Enabled = false;
        this.btnFontSample.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnFontSample.Location = new System.Drawing.Point(488, 6);
        this.btnFontSample.Name = StringTable.LookupString(130666166);
        this.btnFontSample.Size = new System.Drawing.Size(76, 48);
        this.btnFontSample.TabIndex = 0;
        this.btnFontSample.Tag = StringTable.LookupString(130621848);
        this.btnFontSample.Text = StringTable.LookupString(130621848);
        this.btnFontSample.UseVisualStyleBackColor = true;
        this.btnFontSample.Click += new System.EventHandler(this.OnMcxDirectClick);
        // 
        // txtConsoleLog
        // 
        this.txtConsoleLog.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtConsoleLog.Font = new System.Drawing.Font(StringTable.LookupString(130621755), 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.txtConsoleLog.Location = new System.Drawing.Point(0, 0);
        this.txtConsoleLog.Multiline = true;
        this.txtConsoleLog.Name = StringTable.LookupString(130621743);
        this.txtConsoleLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtConsoleLog.Size = new System.Drawing.Size(984, 101);
        this.txtConsoleLog.TabIndex = 0;
        // 
        // pnlBottom1
        // 
        this.pnlBottom1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pnlBottom1.Controls.Add(this.btnTrading);
        this.pnlBottom1.Controls.Add(this.btnInfo);
        this.pnlBottom1.Controls.Add(this.btnReports);
        this.pnlBottom1.Controls.Add(this.btnSymbolMapping);
        this.pnlBottom1.Controls.Add(this.btnWebLink);
        this.pnlBottom1.Controls.Add(this.btnHistoryDb);
        this.pnlBottom1.Controls.Add(this.btnRegistration);
        this.pnlBottom1.Controls.Add(this.btnBackfill);
        this.pnlBottom1.Controls.Add(this.cboInterval);
        this.pnlBottom1.Controls.Add(this.lblInterval);
        this.pnlBottom1.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlBottom1.Location = new System.Drawing.Point(0, 0);
        this.pnlBottom1.Name = StringTable.LookupString(130622169);
        this.pnlBottom1.Size = new System.Drawing.Size(984, 57);
        this.pnlBottom1.TabIndex = 1;
        // 
        // btnTrading
        // 
        this.btnTrading.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnTrading.Location = new System.Drawing.Point(543, -10);
        this.btnTrading.Name = StringTable.LookupString(130666157);
        this.btnTrading.Size = new System.Drawing.Size(80, 48);
        this.btnTrading.TabIndex = 12;
        this.btnTrading.Tag = StringTable.LookupString(130666079);
        this.btnTrading.Text = StringTable.LookupString(130666060);
        this.btnTrading.UseVisualStyleBackColor = true;
        this.btnTrading.Visible = false;
        this.btnTrading.Click += new System.EventHandler(this.OnBrowserClick);
        // 
        // btnInfo
        // 
        this.btnInfo.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnInfo.Location = new System.Drawing.Point(679, 3);
        this.btnInfo.Name = StringTable.LookupString(130622156);
        this.btnInfo.Size = new System.Drawing.Size(80, 48);
        this.btnInfo.TabIndex = 11;
        this.btnInfo.Tag = StringTable.LookupString(130622200);
        this.btnInfo.Text = StringTable.LookupString(130622200);
        this.btnInfo.UseVisualStyleBackColor = true;
        this.btnInfo.Click += new System.EventHandler(this.OnInfoClick);
        // 
        // btnReports
        // 
        this.btnReports.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnReports.Location = new System.Drawing.Point(590, 3);
        this.btnReports.Name = StringTable.LookupString(130625325);
        this.btnReports.Size = new System.Drawing.Size(80, 48);
        this.btnReports.TabIndex = 10;
        this.btnReports.Tag = StringTable.LookupString(130671493);
        this.btnReports.Text = StringTable.LookupString(130671493);
        this.btnReports.UseVisualStyleBackColor = true;
        this.btnReports.Click += new System.EventHandler(this.OnReportsClick);
        // 
        // btnWebLink
        // 
        this.btnWebLink.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnWebLink.Location = new System.Drawing.Point(500, 3);
        this.btnWebLink.Name = StringTable.LookupString(130622187);
        this.btnWebLink.Size = new System.Drawing.Size(80, 48);
        this.btnWebLink.TabIndex = 10;
        this.btnWebLink.Tag = StringTable.LookupString(130622105);
        this.btnWebLink.Text = StringTable.LookupString(130622105);
        this.btnWebLink.UseVisualStyleBackColor = true;
        this.btnWebLink.Click += new System.EventHandler(this.OnWebLinkClick);
        // 
        // btnHistoryDb
        // 
        this.btnHistoryDb.Enabled = false;
        this.btnHistoryDb.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnHistoryDb.Location = new System.Drawing.Point(410, 3);
        this.btnHistoryDb.Name = StringTable.LookupString(130621607);
        this.btnHistoryDb.Size = new System.Drawing.Size(80, 48);
        this.btnHistoryDb.TabIndex = 10;
        this.btnHistoryDb.Tag = StringTable.LookupString(130621610);
        this.btnHistoryDb.Text = StringTable.LookupString(130621610);
        this.btnHistoryDb.UseVisualStyleBackColor = true;
        this.btnHistoryDb.Click += new System.EventHandler(this.OnHistoryClick);
        // 
        // btnRegistration
        // 
        this.btnRegistration.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnRegistration.Location = new System.Drawing.Point(230, 3);
        this.btnRegistration.Name = StringTable.LookupString(130622082);
        this.btnRegistration.Size = new System.Drawing.Size(80, 48);
        this.btnRegistration.TabIndex = 10;
        this.btnRegistration.Tag = StringTable.LookupString(130622140);
        this.btnRegistration.Text = StringTable.LookupString(130622140);
        this.btnRegistration.UseVisualStyleBackColor = true;
        this.btnRegistration.Click += new System.EventHandler(this.OnRegistrationClick);
        // 
        // btnBackfill
        // 
        this.btnBackfill.Enabled = false;
        this.btnBackfill.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnBackfill.Location = new System.Drawing.Point(140, 3);
        this.btnBackfill.Name = StringTable.LookupString(130622125);
        this.btnBackfill.Size = new System.Drawing.Size(80, 48);
        this.btnBackfill.TabIndex = 9;
        this.btnBackfill.Tag = StringTable.LookupString(130622047);
        this.btnBackfill.Text = StringTable.LookupString(130622047);
        this.btnBackfill.UseVisualStyleBackColor = true;
        this.btnBackfill.Click += new System.EventHandler(this.OnBackfillClick);
        // 
        // cboInterval
        // 
        this.cboInterval.FormattingEnabled = true;
        this.cboInterval.Items.AddRange(new object[] {
        StringTable.LookupString(130622028),
        StringTable.LookupString(130622068),
        StringTable.LookupString(130622076),
        StringTable.LookupString(130622052),
        StringTable.LookupString(130622060),
        StringTable.LookupString(130621975),
        StringTable.LookupString(130621982),
        StringTable.LookupString(130621953),
        StringTable.LookupString(130621960),
        StringTable.LookupString(130622003)});
        this.cboInterval.Location = new System.Drawing.Point(75, 14);
        this.cboInterval.Name = StringTable.LookupString(130621985);
        this.cboInterval.Size = new System.Drawing.Size(57, 24);
        this.cboInterval.TabIndex = 8;
        // 
        // lblInterval
        // 
        this.lblInterval.AutoSize = true;
        this.lblInterval.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblInterval.Location = new System.Drawing.Point(2, 18);
        this.lblInterval.Name = StringTable.LookupString(130666108);
        this.lblInterval.Size = new System.Drawing.Size(89, 15);
        this.lblInterval.TabIndex = 7;
        this.lblInterval.Text = StringTable.LookupString(130622412);
        // 
        // imageList1
        // 
        this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(StringTable.LookupString(130622456))));
        this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
        this.imageList1.Images.SetKeyName(0, StringTable.LookupString(130622367));
        this.imageList1.Images.SetKeyName(1, StringTable.LookupString(130622343));
        // 
        // MainForm2
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Control;
        this.ClientSize = new System.Drawing.Size(984, 545);
        this.Controls.Add(this.pnlBottom);
        this.Controls.Add(this.pnlTop);
        this.Font = new System.Drawing.Font(StringTable.LookupString(130621755), 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.LookupString(130622351))));
        this.ImeMode = System.Windows.Forms.ImeMode.Off;
        this.Margin = new System.Windows.Forms.Padding(4);
        this.MaximumSize = new System.Drawing.Size(1000, 1600);
        this.MinimumSize = new System.Drawing.Size(784, 450);
        this.Name = StringTable.LookupString(130666094);
        this.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.Text = StringTable.LookupString(130622293);
        this.pnlTop.ResumeLayout(false);
        this.pnlBottom.ResumeLayout(false);
        this.pnlBottom2.ResumeLayout(false);
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        this.splitContainer1.Panel2.PerformLayout();
        this.splitContainer1.ResumeLayout(false);
        this.pnlBottom1.ResumeLayout(false);
        this.pnlBottom1.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

}
#pragma warning restore CS1591
