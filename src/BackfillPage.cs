/*
 * Builds a tabbed settings panel for a host window: two tabs list files from configured
 * directories with a checkbox on each row, and two tabs edit directory paths. Editing any path box
 * sets mChanged and notifies the host. The host's lifecycle messages pass through
 * HandleFeedCommand and UIPlug to initial(), which writes the edited paths back to storage. The
 * first tab's import reads each checked file line by line into HistoryRecord lists and posts one
 * batch per file to the main form. The second tab's import posts the checked names as a single
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// 自动导入配置面板。
/// </summary>
internal sealed class BackfillPage : FormBase
{
	/// <summary>
	/// 面板中内容。
	/// </summary>
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.TabControl TA;
	private System.Windows.Forms.TabPage tbpHK;
	private System.Windows.Forms.TabPage tbpSH;
	private System.Windows.Forms.Panel hkPanel0;
	private System.Windows.Forms.Panel hkPanel1;
	/// <summary>
	/// Its Tag holds the name-to-"path|symbol" map that ReInit loads and hkRef_Click reads, so row
	/// text and map keys must match.
	/// </summary>
	private System.Windows.Forms.DataGridView hkGV;
	private System.Windows.Forms.Button hkRef;
	private System.Windows.Forms.Panel shPanel0;
	private System.Windows.Forms.Panel shPanel1;
	private System.Windows.Forms.Label shLab;
	private System.Windows.Forms.Button shRef;
	private System.Windows.Forms.DataGridView shGV;
	private System.Windows.Forms.Button shSelect;
	private System.Windows.Forms.TabPage tbpGnuPlot;
	private System.Windows.Forms.TextBox gpPath;
	private System.Windows.Forms.GroupBox gpGroup;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
	private System.Windows.Forms.Button btnBGSelect;
	private System.Windows.Forms.Button hkSelect;
	private System.Windows.Forms.TabPage tbpShengLi;
	private System.Windows.Forms.GroupBox groupBox1;
	private System.Windows.Forms.Button btnSearchSLTradeReport;
	private System.Windows.Forms.TextBox txtSLTradeReportPath;
	private System.Windows.Forms.Button btnAuto1;
	private System.Windows.Forms.GroupBox groupBox2;
	private System.Windows.Forms.Button btnAuto2;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.DataGridViewCheckBoxColumn Column3;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
	private System.Windows.Forms.TextBox txtHKPath;
	private System.Windows.Forms.Button btnHKBrowse;
	private System.Windows.Forms.Button btnRun;
	/// <summary>
	/// Host that receives a Modified notice each time a path box changes, starting with the first
	/// text assignment in the constructor.
	/// </summary>
	private IWatchlistHost mParent;
	/// <summary>
	/// True when a path box has been edited since the last save; initial() writes the paths and
	/// clears it.
	/// </summary>
	private Boolean mChanged;

	#region		构造、析构及初始化
	/// <summary>
	/// 构造函数。
	/// </summary>
	internal BackfillPage(IWatchlistHost iFrame)
	{
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130572977), new object[0]);

		// Set before the text boxes are filled below, because filling them raises TextChanged,
		// whose handler calls this host.
		this.mParent = iFrame;

		//	初始化！
		this.InitializeComponent();

		//	初始化各项；

		//	1.数据目录配置项；
		String gPlotPath = EntryStore.ReadFirstValue();
		// When no path is stored, InstallLocator.Initialize runs and the store is read a second
		// time; the result may still be empty, and ReInit then drops the first tab.
		if (String.IsNullOrEmpty(gPlotPath))
		{
			InstallLocator.Initialize();
			gPlotPath = EntryStore.ReadFirstValue();
		}

		String useLocalData = AccountProvider.GetStringF();

		// Each assignment that changes a box's text raises TextChanged, which sets mChanged and
		// notifies the host; the flag is cleared at the end of the constructor so loaded values
		// are not saved back as edits.
		this.gpPath.Text = gPlotPath;
		txtSLTradeReportPath.Text = useLocalData;

		//	2.港股列表项；
		String hk = AccountProvider.GetStringG();
		// An empty stored value is replaced by IntegrityChecker's value and written back at once,
		// so later constructions read it directly.
		if (String.IsNullOrEmpty(hk))
		{
			hk = IntegrityChecker.GetHKData();
			AccountProvider.SetStringG(hk);
		}
		this.txtHKPath.Text = hk;

		//	3.列表内容；
		this.ReInit();

		//	99.流程控制变量；
		this.mChanged = false;

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130572962), new object[0]);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null) components.Dispose();
		base.Dispose(disposing);
	}
	#endregion


	#region		(以下为代码自动生成的部分，不理会，拖动成该样子的)
	/// <summary> 
	/// 界面UI；
	/// </summary>
	private void InitializeComponent()
	{
		this.TA = new System.Windows.Forms.TabControl();
		this.tbpHK = new System.Windows.Forms.TabPage();
		this.hkPanel1 = new System.Windows.Forms.Panel();
		this.hkGV = new System.Windows.Forms.DataGridView();
		this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
		this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.hkPanel0 = new System.Windows.Forms.Panel();
		this.label5 = new System.Windows.Forms.Label();
		this.hkSelect = new System.Windows.Forms.Button();
		this.hkRef = new System.Windows.Forms.Button();
		this.tbpSH = new System.Windows.Forms.TabPage();
		this.shPanel1 = new System.Windows.Forms.Panel();
		this.shGV = new System.Windows.Forms.DataGridView();
		this.Column3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
		this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.shPanel0 = new System.Windows.Forms.Panel();
		this.shLab = new System.Windows.Forms.Label();
		this.shSelect = new System.Windows.Forms.Button();
		this.shRef = new System.Windows.Forms.Button();
		this.tbpGnuPlot = new System.Windows.Forms.TabPage();
		this.gpGroup = new System.Windows.Forms.GroupBox();
		this.label1 = new System.Windows.Forms.Label();
		this.gpPath = new System.Windows.Forms.TextBox();
		this.btnBGSelect = new System.Windows.Forms.Button();
		this.tbpShengLi = new System.Windows.Forms.TabPage();
		this.groupBox2 = new System.Windows.Forms.GroupBox();
		this.btnAuto2 = new System.Windows.Forms.Button();
		this.txtHKPath = new System.Windows.Forms.TextBox();
		this.btnHKBrowse = new System.Windows.Forms.Button();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.label4 = new System.Windows.Forms.Label();
		this.txtSLTradeReportPath = new System.Windows.Forms.TextBox();
		this.btnAuto1 = new System.Windows.Forms.Button();
		this.btnSearchSLTradeReport = new System.Windows.Forms.Button();
		this.label3 = new System.Windows.Forms.Label();
		this.btnRun = new System.Windows.Forms.Button();
		this.TA.SuspendLayout();
		this.tbpHK.SuspendLayout();
		this.hkPanel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.hkGV)).BeginInit();
		this.hkPanel0.SuspendLayout();
		this.tbpSH.SuspendLayout();
		this.shPanel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.shGV)).BeginInit();
		this.shPanel0.SuspendLayout();
		this.tbpGnuPlot.SuspendLayout();
		this.gpGroup.SuspendLayout();
		this.tbpShengLi.SuspendLayout();
		this.groupBox2.SuspendLayout();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// TA
		// 
		this.TA.Controls.Add(this.tbpHK);
		this.TA.Controls.Add(this.tbpSH);
		this.TA.Controls.Add(this.tbpGnuPlot);
		this.TA.Controls.Add(this.tbpShengLi);
		this.TA.Dock = System.Windows.Forms.DockStyle.Fill;
		this.TA.Location = new System.Drawing.Point(0, 0);
		this.TA.Margin = new System.Windows.Forms.Padding(0);
		this.TA.Name = "TA";
		this.TA.Padding = new System.Drawing.Point(0, 0);
		this.TA.SelectedIndex = 0;
		this.TA.Size = new System.Drawing.Size(406, 266);
		this.TA.TabIndex = 0;
		// 
		// tbpHK
		// 
		this.tbpHK.BackColor = System.Drawing.Color.Transparent;
		this.tbpHK.Controls.Add(this.hkPanel1);
		this.tbpHK.Controls.Add(this.hkPanel0);
		this.tbpHK.Location = new System.Drawing.Point(4, 22);
		this.tbpHK.Margin = new System.Windows.Forms.Padding(0);
		this.tbpHK.Name = "tbpHK";
		this.tbpHK.Size = new System.Drawing.Size(398, 240);
		this.tbpHK.TabIndex = 0;
		this.tbpHK.Text = "港股数据";
		this.tbpHK.UseVisualStyleBackColor = true;
		// 
		// hkPanel1
		// 
		this.hkPanel1.Controls.Add(this.hkGV);
		this.hkPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.hkPanel1.Location = new System.Drawing.Point(0, 0);
		this.hkPanel1.Name = "hkPanel1";
		this.hkPanel1.Size = new System.Drawing.Size(398, 198);
		this.hkPanel1.TabIndex = 1;
		// 
		// hkGV
		// 
		this.hkGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.hkGV.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.Column1,
        this.Column2});
		this.hkGV.Dock = System.Windows.Forms.DockStyle.Fill;
		this.hkGV.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
		this.hkGV.Location = new System.Drawing.Point(0, 0);
		this.hkGV.Name = "hkGV";
		this.hkGV.RowHeadersWidth = 20;
		this.hkGV.Size = new System.Drawing.Size(398, 198);
		this.hkGV.TabIndex = 1;
		// 
		// Column1
		// 
		this.Column1.HeaderText = "";
		this.Column1.Name = "Column1";
		this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
		this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
		this.Column1.Width = 20;
		// 
		// Column2
		// 
		this.Column2.HeaderText = "文件名";
		this.Column2.Name = "Column2";
		this.Column2.Width = 350;
		// 
		// hkPanel0
		// 
		this.hkPanel0.BackColor = System.Drawing.SystemColors.Control;
		this.hkPanel0.Controls.Add(this.label5);
		this.hkPanel0.Controls.Add(this.hkSelect);
		this.hkPanel0.Controls.Add(this.hkRef);
		this.hkPanel0.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.hkPanel0.Location = new System.Drawing.Point(0, 198);
		this.hkPanel0.Margin = new System.Windows.Forms.Padding(0);
		this.hkPanel0.Name = "hkPanel0";
		this.hkPanel0.Size = new System.Drawing.Size(398, 42);
		this.hkPanel0.TabIndex = 0;
		// 
		// label5
		// 
		this.label5.Location = new System.Drawing.Point(84, 9);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(236, 21);
		this.label5.TabIndex = 3;
		this.label5.Text = " ";
		this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// hkSelect
		// 
		this.hkSelect.Location = new System.Drawing.Point(3, 20);
		this.hkSelect.Name = "hkSelect";
		this.hkSelect.Size = new System.Drawing.Size(75, 20);
		this.hkSelect.TabIndex = 2;
		this.hkSelect.Text = "全选";
		this.hkSelect.UseVisualStyleBackColor = true;
		this.hkSelect.Click += new System.EventHandler(this.hkSelect_Click);
		// 
		// hkRef
		// 
		this.hkRef.Location = new System.Drawing.Point(3, 1);
		this.hkRef.Name = "hkRef";
		this.hkRef.Size = new System.Drawing.Size(75, 20);
		this.hkRef.TabIndex = 2;
		this.hkRef.Text = "导入";
		this.hkRef.UseVisualStyleBackColor = true;
		this.hkRef.Click += new System.EventHandler(this.hkRef_Click);
		// 
		// tbpSH
		// 
		this.tbpSH.BackColor = System.Drawing.Color.Transparent;
		this.tbpSH.Controls.Add(this.shPanel1);
		this.tbpSH.Controls.Add(this.shPanel0);
		this.tbpSH.Location = new System.Drawing.Point(4, 22);
		this.tbpSH.Margin = new System.Windows.Forms.Padding(0);
		this.tbpSH.Name = "tbpSH";
		this.tbpSH.Size = new System.Drawing.Size(398, 240);
		this.tbpSH.TabIndex = 1;
		this.tbpSH.Text = "沪市数据";
		this.tbpSH.UseVisualStyleBackColor = true;
		// 
		// shPanel1
		// 
		this.shPanel1.Controls.Add(this.shGV);
		this.shPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.shPanel1.Location = new System.Drawing.Point(0, 0);
		this.shPanel1.Name = "shPanel1";
		this.shPanel1.Size = new System.Drawing.Size(398, 198);
		this.shPanel1.TabIndex = 1;
		// 
		// shGV
		// 
		this.shGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.shGV.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.Column3,
        this.Column4});
		this.shGV.Dock = System.Windows.Forms.DockStyle.Fill;
		this.shGV.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
		this.shGV.Location = new System.Drawing.Point(0, 0);
		this.shGV.Name = "shGV";
		this.shGV.RowHeadersWidth = 20;
		this.shGV.Size = new System.Drawing.Size(398, 198);
		this.shGV.TabIndex = 0;
		// 
		// Column3
		// 
		this.Column3.HeaderText = "";
		this.Column3.Name = "Column3";
		this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
		this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
		this.Column3.Width = 20;
		// 
		// Column4
		// 
		this.Column4.HeaderText = "文件名";
		this.Column4.Name = "Column4";
		this.Column4.Width = 280;
		// 
		// shPanel0
		// 
		this.shPanel0.BackColor = System.Drawing.SystemColors.Control;
		this.shPanel0.Controls.Add(this.shLab);
		this.shPanel0.Controls.Add(this.shSelect);
		this.shPanel0.Controls.Add(this.shRef);
		this.shPanel0.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.shPanel0.Location = new System.Drawing.Point(0, 198);
		this.shPanel0.Name = "shPanel0";
		this.shPanel0.Size = new System.Drawing.Size(398, 42);
		this.shPanel0.TabIndex = 0;
		// 
		// shLab
		// 
		this.shLab.Location = new System.Drawing.Point(84, 7);
		this.shLab.Name = "shLab";
		this.shLab.Size = new System.Drawing.Size(305, 19);
		this.shLab.TabIndex = 4;
		this.shLab.Text = "   ";
		this.shLab.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// shSelect
		// 
		this.shSelect.Location = new System.Drawing.Point(3, 20);
		this.shSelect.Name = "shSelect";
		this.shSelect.Size = new System.Drawing.Size(75, 20);
		this.shSelect.TabIndex = 0;
		this.shSelect.Text = "全选";
		this.shSelect.UseVisualStyleBackColor = true;
		this.shSelect.Click += new System.EventHandler(this.shSelect_Click);
		// 
		// shRef
		// 
		this.shRef.Location = new System.Drawing.Point(3, 1);
		this.shRef.Name = "shRef";
		this.shRef.Size = new System.Drawing.Size(75, 20);
		this.shRef.TabIndex = 0;
		this.shRef.Text = "导入";
		this.shRef.UseVisualStyleBackColor = true;
		this.shRef.Click += new System.EventHandler(this.shRef_Click);
		// 
		// tbpGnuPlot
		// 
		this.tbpGnuPlot.BackColor = System.Drawing.SystemColors.Control;
		this.tbpGnuPlot.Controls.Add(this.gpGroup);
		this.tbpGnuPlot.Location = new System.Drawing.Point(4, 22);
		this.tbpGnuPlot.Margin = new System.Windows.Forms.Padding(0);
		this.tbpGnuPlot.Name = "tbpGnuPlot";
		this.tbpGnuPlot.Size = new System.Drawing.Size(398, 240);
		this.tbpGnuPlot.TabIndex = 2;
		this.tbpGnuPlot.Text = "路径配置";
		// 
		// gpGroup
		// 
		this.gpGroup.BackColor = System.Drawing.SystemColors.Control;
		this.gpGroup.Controls.Add(this.label1);
		this.gpGroup.Controls.Add(this.gpPath);
		this.gpGroup.Controls.Add(this.btnBGSelect);
		this.gpGroup.Location = new System.Drawing.Point(9, 12);
		this.gpGroup.Name = "gpGroup";
		this.gpGroup.Size = new System.Drawing.Size(383, 75);
		this.gpGroup.TabIndex = 6;
		this.gpGroup.TabStop = false;
		this.gpGroup.Text = "通达信路径：";
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(93, 43);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(283, 29);
		this.label1.TabIndex = 4;
		this.label1.Text = "通达信路径：";
		// 
		// gpPath
		// 
		this.gpPath.Location = new System.Drawing.Point(12, 18);
		this.gpPath.Name = "gpPath";
		this.gpPath.Size = new System.Drawing.Size(365, 20);
		this.gpPath.TabIndex = 1;
		this.gpPath.TextChanged += new System.EventHandler(this.APathText_TextChanged);
		// 
		// btnBGSelect
		// 
		this.btnBGSelect.Location = new System.Drawing.Point(12, 43);
		this.btnBGSelect.Name = "btnBGSelect";
		this.btnBGSelect.Size = new System.Drawing.Size(75, 23);
		this.btnBGSelect.TabIndex = 2;
		this.btnBGSelect.Text = "浏览";
		this.btnBGSelect.UseVisualStyleBackColor = true;
		this.btnBGSelect.Click += new System.EventHandler(this.btnBGSelect_Click);
		// 
		// tbpShengLi
		// 
		this.tbpShengLi.BackColor = System.Drawing.SystemColors.Control;
		this.tbpShengLi.Controls.Add(this.groupBox2);
		this.tbpShengLi.Controls.Add(this.groupBox1);
		this.tbpShengLi.Location = new System.Drawing.Point(4, 22);
		this.tbpShengLi.Name = "tbpShengLi";
		this.tbpShengLi.Padding = new System.Windows.Forms.Padding(3);
		this.tbpShengLi.Size = new System.Drawing.Size(398, 240);
		this.tbpShengLi.TabIndex = 3;
		this.tbpShengLi.Text = "自动导入";
		// 
		// groupBox2
		// 
		this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
		this.groupBox2.Controls.Add(this.btnAuto2);
		this.groupBox2.Controls.Add(this.txtHKPath);
		this.groupBox2.Controls.Add(this.btnHKBrowse);
		this.groupBox2.Location = new System.Drawing.Point(6, 109);
		this.groupBox2.Name = "groupBox2";
		this.groupBox2.Size = new System.Drawing.Size(383, 68);
		this.groupBox2.TabIndex = 10;
		this.groupBox2.TabStop = false;
		this.groupBox2.Text = "财富注入：";
		// 
		// btnAuto2
		// 
		this.btnAuto2.Location = new System.Drawing.Point(12, 42);
		this.btnAuto2.Name = "btnAuto2";
		this.btnAuto2.Size = new System.Drawing.Size(57, 23);
		this.btnAuto2.TabIndex = 5;
		this.btnAuto2.Text = "导入";
		this.btnAuto2.UseVisualStyleBackColor = true;
		this.btnAuto2.Click += new System.EventHandler(this.btnImport_Click);
		// 
		// txtHKPath
		// 
		this.txtHKPath.Location = new System.Drawing.Point(11, 19);
		this.txtHKPath.Name = "txtHKPath";
		this.txtHKPath.Size = new System.Drawing.Size(311, 20);
		this.txtHKPath.TabIndex = 4;
		this.txtHKPath.TextChanged += new System.EventHandler(this.txtHKPath_TextChanged);
		// 
		// btnHKBrowse
		// 
		this.btnHKBrowse.Location = new System.Drawing.Point(327, 16);
		this.btnHKBrowse.Name = "btnHKBrowse";
		this.btnHKBrowse.Size = new System.Drawing.Size(51, 23);
		this.btnHKBrowse.TabIndex = 3;
		this.btnHKBrowse.Text = "浏览";
		this.btnHKBrowse.UseVisualStyleBackColor = true;
		// 
		// groupBox1
		// 
		this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
		this.groupBox1.Controls.Add(this.label4);
		this.groupBox1.Controls.Add(this.txtSLTradeReportPath);
		this.groupBox1.Controls.Add(this.btnAuto1);
		this.groupBox1.Controls.Add(this.btnSearchSLTradeReport);
		this.groupBox1.Location = new System.Drawing.Point(6, 14);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(383, 81);
		this.groupBox1.TabIndex = 9;
		this.groupBox1.TabStop = false;
		this.groupBox1.Text = "账户汇总数据目录:";
		// 
		// label4
		// 
		this.label4.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.label4.ForeColor = System.Drawing.Color.Blue;
		this.label4.Location = new System.Drawing.Point(12, 40);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(313, 34);
		this.label4.TabIndex = 3;
		this.label4.Text = "账户汇总数据目录请设置： 财富赢家账户 -> 手动下载财富赢家数据 -> 报表 -> 交易报表 -> 账号汇总 -> 导出的报表所存放的目" +
"录";
		// 
		// txtSLTradeReportPath
		// 
		this.txtSLTradeReportPath.Location = new System.Drawing.Point(12, 18);
		this.txtSLTradeReportPath.Name = "txtSLTradeReportPath";
		this.txtSLTradeReportPath.Size = new System.Drawing.Size(313, 20);
		this.txtSLTradeReportPath.TabIndex = 1;
		this.txtSLTradeReportPath.TextChanged += new System.EventHandler(this.txtHKPath_TextChanged);
		// 
		// btnAuto1
		// 
		this.btnAuto1.Location = new System.Drawing.Point(326, 40);
		this.btnAuto1.Name = "btnAuto1";
		this.btnAuto1.Size = new System.Drawing.Size(57, 23);
		this.btnAuto1.TabIndex = 2;
		this.btnAuto1.Text = "导入";
		this.btnAuto1.UseVisualStyleBackColor = true;
		this.btnAuto1.Click += new System.EventHandler(this.btnImport_Click);
		// 
		// btnSearchSLTradeReport
		// 
		this.btnSearchSLTradeReport.Location = new System.Drawing.Point(326, 17);
		this.btnSearchSLTradeReport.Name = "btnSearchSLTradeReport";
		this.btnSearchSLTradeReport.Size = new System.Drawing.Size(57, 23);
		this.btnSearchSLTradeReport.TabIndex = 2;
		this.btnSearchSLTradeReport.Text = "浏览";
		this.btnSearchSLTradeReport.UseVisualStyleBackColor = true;
		this.btnSearchSLTradeReport.Click += new System.EventHandler(this.APath_Click);
		// 
		// label3
		// 
		this.label3.Location = new System.Drawing.Point(84, 7);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(305, 19);
		this.label3.TabIndex = 1;
		this.label3.Text = "   ";
		this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// btnRun
		// 
		this.btnRun.Location = new System.Drawing.Point(3, 5);
		this.btnRun.Name = StringTable.LookupString(130574304);
		this.btnRun.Size = new System.Drawing.Size(75, 23);
		this.btnRun.TabIndex = 0;
		this.btnRun.Text = StringTable.LookupString(130653809);
		this.btnRun.UseVisualStyleBackColor = true;
		// 
		// BackfillPage
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.TA);
		this.Name = "AIConfig";
		this.Size = new System.Drawing.Size(406, 266);
		this.TA.ResumeLayout(false);
		this.tbpHK.ResumeLayout(false);
		this.hkPanel1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.hkGV)).EndInit();
		this.hkPanel0.ResumeLayout(false);
		this.tbpSH.ResumeLayout(false);
		this.shPanel1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.shGV)).EndInit();
		this.shPanel0.ResumeLayout(false);
		this.tbpGnuPlot.ResumeLayout(false);
		this.gpGroup.ResumeLayout(false);
		this.gpGroup.PerformLayout();
		this.tbpShengLi.ResumeLayout(false);
		this.groupBox2.ResumeLayout(false);
		this.groupBox2.PerformLayout();
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		this.ResumeLayout(false);

	}
	#endregion

	#region		系统回调（涉及框架内部）
	/// <summary>
	/// UI操作、系统类（窗体初始及最终消息）。
	/// </summary>
	/// <param name="iEvent">事件类别。</param>
	/// <param name="iMessage">iMessage For Initial Or Finally.</param>
	/// <param name="iData">附加数据。</param>
	/// <param name="sender">消息内容。</param>
	/// <returns></returns>
	public override object HandleFeedCommand(EventKind iEvent, int iMessage, object iData, object sender)
	{
		object ret = null;

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130574230), new object[] { iEvent });

		EventKind iE = iEvent;

		// Only UIInternal events are handled; any other kind is logged and returns null.
		switch (iE)
		{
			case EventKind.UIInternal:
				ret = UIPlug(iMessage, sender);
				break;
		}

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130574270), new object[] { iEvent });
		return ret;
	}

	private object UIPlug(int iMessage, object oMessage)
	{
		object ret = null;

		ActionKind iMsg = (ActionKind)iMessage;

		// Initial and Work both save pending path edits through initial(); Lost answers true
		// without doing any work; Finally runs check(); any other message returns null.
		switch (iMsg)
		{
			case ActionKind.sdMessInitial:
				ret = initial();
				break;
			case ActionKind.sdMessLost:
				ret = true;
				break;
			case ActionKind.sdMessWork:
				ret = initial();
				break;
			case ActionKind.sdMessFinally:
				ret = check();
				break;
		}
		return ret;
	}

	/// <summary>
	/// 初始化；主要修订列表内容。
	/// </summary>
	private void ReInit()
	{
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130574145), new object[0]);

		//	1.港指列表项；
		String hkDefault = this.gpPath.Text;
		// A missing or empty data directory removes the first tab entirely; btnBGSelect_Click
		// restores it before calling this method again.
		if (!string.IsNullOrEmpty(hkDefault) && Directory.Exists(hkDefault))
		{
			this.hkGV.Enabled = true;
			this.hkRef.Enabled = true;

			//	获取文件列表；
			Dictionary<String, String> dicFilePath = FileIndexReader.LoadFileMap(hkDefault);
			// Kept on the grid so hkRef_Click can map each row's displayed name back to its
			// "path|symbol" entry.
			this.hkGV.Tag = dicFilePath;

			foreach (String sFileName in dicFilePath.Keys)
			{
				DataGridViewRow row = new DataGridViewRow();
				//	1.创建Cell
				row.CreateCells(this.hkGV);
				row.Cells[0].Value = true;
				row.Cells[1].Value = sFileName;
				this.hkGV.Rows.Add(row);
			}
		}
		else
		{
			this.TA.TabPages.Remove(tbpHK);
		}


		//	2.沪指列表项；
		String shDefault = AppSettings.ReadSavedValue();
		if (!string.IsNullOrEmpty(shDefault) && Directory.Exists(shDefault))
		{
			this.shGV.Enabled = true;
			this.shRef.Enabled = true;


			// Lists only files that match the string-table pattern, shown without their extension;
			// shRef_Click appends a suffix from the string table when sending them.
			String[] fileEntries = Directory.GetFiles(shDefault, StringTable.LookupString(130574154));
			foreach (String s in fileEntries)
			{
				String FullFileName = Path.GetFileNameWithoutExtension(s);
				DataGridViewRow row = new DataGridViewRow();
				//	1.创建Cell
				row.CreateCells(this.shGV);
				row.Cells[0].Value = true;
				row.Cells[1].Value = FullFileName;
				this.shGV.Rows.Add(row);
			}

			Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130574206), new object[0]);
		}
		else
		{
			this.TA.TabPages.Remove(tbpSH);
		}
	}

	/// <summary>
	/// 检验配置是否有效、能否继续允许操作；
	/// </summary>
	private Boolean check()
	{
		Boolean ret = true;

		String retContent = String.Empty;

		if (retContent.Length > 0)
		{
			ret = false;
			MessageBox.Show(this, retContent, StringTable.LookupString(130554364), MessageBoxButtons.OK);
		}

		return ret;
	}

	/// <summary>
	/// 流程初始化；保存已修改的路径。
	/// </summary>
	/// <returns></returns>
	private Boolean initial()
	{
		Boolean ret = true;

		// Writes only edited paths, all three together, and clears the flag first so a later Work
		// or Initial message does not write them again.
		if (this.mChanged)
		{
			this.mChanged = false;
			AccountProvider.SetStringF(txtSLTradeReportPath.Text);
			EntryStore.WriteValue(this.gpPath.Text);
			AccountProvider.SetStringG(this.txtHKPath.Text);
		}

		return ret;
	}
	#endregion

	private void hkRef_Click(object sender, EventArgs e)
	{
		String retMess = string.Empty;
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130574142), new object[0]);


		// Counts rows whose checkbox is true; a null checkbox value is not counted here, but the
		// import loop below does not skip such a row.
		int iChecked = 0;
		foreach (DataGridViewRow row in this.hkGV.Rows)
		{
			if (row.Cells[0].Value == null) continue;
			Boolean bChecked= (Boolean)row.Cells[0].Value;
			if (bChecked) iChecked++;
		}
		if (iChecked == 0)
		{
			MessageBox.Show(StringTable.LookupString(130578642), StringTable.LookupString(130620167));
			return;
		}

		// Disabled during the loop and re-enabled after it, even when single files fail, because
		// each file's errors are caught inside the loop.
		this.hkRef.Enabled = false;

		foreach (DataGridViewRow row in this.hkGV.Rows)
		{
			try
			{
				if (row.Cells[0].Value != null)//如果checbox为空
				{
					Boolean bChecked = (Boolean)row.Cells[0].Value;
					if (!bChecked) continue;
				}

				// The lookup uses the row text before upper-casing; a name missing from the map
				// throws, and the catch below logs it and moves on to the next row.
				Dictionary<String, String> Files = this.hkGV.Tag as Dictionary<String, String>;

				String sSubjectF5 = row.Cells[1].Value.ToString();
				String fileInfoTemp = Files[sSubjectF5];

				String filePath = null;
				String[] fileInfo = null;

				if (String.IsNullOrEmpty(fileInfoTemp))
					continue;

				// The map value must split into exactly two parts, file path first and symbol
				// second; for example, "somefile|code" gives path "somefile" and symbol "code",
				// and any other shape skips the row.
				fileInfo = fileInfoTemp.Split(new Char[] { '|' });
				if (fileInfo.Length != 2) continue;
				sSubjectF5 = sSubjectF5.ToUpper();
				String sSubject = fileInfo[1];
				filePath = fileInfo[0];

				//	从文件中获取数据并添加到底层数据结构中；
				List<HistoryRecord> productLists = new List<HistoryRecord>();
				this.label5.Text = StringTable.LookupString(130578603) + sSubjectF5 + StringTable.LookupString(130578501);
				// The label shows the upper-cased key, while the records and the ItemKey carry the
				// display name that SymbolMap returns.
				sSubjectF5 = SymbolMap.GetDisplayName(sSubjectF5);

				using (StreamReader sr = new StreamReader(filePath))
				{
					String temp = null;

					while ((temp = sr.ReadLine()) != null)
					{
						// Each line must have three '|'-separated fields: whole seconds, a value
						// scaled by 100, and a volume; a line with another field count or an
						// unparsable field is logged and skipped, and reading continues.
						String[] item = temp.Split(new Char[] { '|' });
						if (item.Length != 3)
						{
							Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130578510), new object[] { temp });
						}
						else
						{
							long sLong0 = 0;
							float sFloat1 = 0;
							float sFloat2 = 0;
							if (!long.TryParse(item[0], out sLong0))
							{
								Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130578537), new object[] { temp });
							}
							else if (!float.TryParse(item[1], out sFloat1))
							{
								Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130578537), new object[] { temp });
							}
							else if (!float.TryParse(item[2], out sFloat2))
							{
								Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130578537), new object[] { temp });
							}
							else
							{
								DateTime d0 = new DateTime(2010, 6, 22, 10, 0, 0);
								// The time is the fixed base time plus (field minus the offset)
								// seconds, so a field equal to the offset plus 90 gives the base
								// time plus one minute thirty seconds.
								sLong0 = sLong0 - 961668000;
								d0 = d0.AddSeconds(sLong0);
								// The scaled value becomes one price used for open, high, low and
								// close; for example, 12345 becomes 123.45.
								sFloat1 = sFloat1 / 100;

								HistoryRecord sProd = new HistoryRecord();
								sProd.SetName(sSubjectF5);
								sProd.SetSymbol(sSubject);
								sProd.SetYear((UInt16)d0.Year);
								sProd.SetMonth((byte)d0.Month);
								sProd.SetDay((byte)d0.Day);
								sProd.SetHour((byte)d0.Hour);
								sProd.SetMinute((byte)d0.Minute);
								sProd.SetSecond((byte)d0.Second);
								sProd.SetMillisecond((UInt16)0);
								sProd.SetSequence((UInt16)0);
								sProd.SetOpen(sFloat1);
								sProd.SetHigh(sFloat1);
								sProd.SetLow(sFloat1);
								sProd.SetClose(sFloat1);
								sProd.SetVolume(sFloat2);
								sProd.SetAverage(0f);
								sProd.SetToken(1u);

								productLists.Add(sProd);
							}
						}
					}

					ItemKey FileNameItem = new ItemKey(sSubjectF5, sSubjectF5, sSubject);
					// The payload is the key, a count of one and the record list; it is posted
					// even when every line was rejected and the list is empty.
					Object[] param = new Object[] { FileNameItem, (UInt32)1, productLists };
					Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617943), new object[] { sSubjectF5, sSubject, productLists.Count });
					EventRouter.BeginCallMainForm(null, null, EventKind.Backfill_Int, 0, this, param);
				}

				// Waits one second on the calling thread after each imported file before moving to
				// the next row.
				Thread.Sleep(1000);
			}
			catch (Exception eHK)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130574142), eHK);
			}
		}

		if (retMess.Length > 0)
		{
			MessageBox.Show(StringTable.LookupString(130578446) + retMess, StringTable.LookupString(130578843));
		}
		this.label5.Text = StringTable.LookupString(130578871);
		this.hkRef.Enabled = true;

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130578862), new object[0]);
	}

	private void shRef_Click(object sender, EventArgs e)
	{
		List<String> sFileList = new List<String>();

		int iChecked = 0;
		foreach (DataGridViewRow row in this.shGV.Rows)
		{
			// As in hkRef_Click, a null checkbox is not counted, but the row is still collected
			// below when its name is non-empty.
			if (row.Cells[0].Value != null)//如果checbox为空
			{
				Boolean bChecked = (Boolean)row.Cells[0].Value;
				if (bChecked) iChecked++;
			}
		}
		if (iChecked == 0)
		{
			MessageBox.Show(StringTable.LookupString(130578642), StringTable.LookupString(130620167));
			return;
		}

		this.shRef.Enabled = false;

		foreach (DataGridViewRow row in this.shGV.Rows)
		{
			if (row.Cells[0].Value != null)//如果checbox为空
			{
				Boolean bChecked = (Boolean)row.Cells[0].Value;
				if (!bChecked) continue;
			}

			if (row.Cells[1] != null && row.Cells[1].Value != null)
			{
				String sName = row.Cells[1].Value.ToString();
				if (!String.IsNullOrEmpty(sName))
				{
					sName += StringTable.LookupString(130620617);
					sFileList.Add(sName);
				}
			}
		}

		// All checked rows may have empty names, which leaves the list empty; the button is then
		// re-enabled and nothing is sent.
		if (sFileList == null || sFileList.Count == 0)
		{
			this.shRef.Enabled = true;
			return;
		}

		// Sends every selected name in one call, each with the string-table suffix appended.
		EventRouter.CallMainFormRaw(EventKind.Backfill, CommandArgs.Backfill, CommandArgs.Work, -1, this, sFileList);
		this.shRef.Enabled = true;
	}


	#region 选项设置
	#region		数据来源中目录配置方面修改(几个Button的事件处理)
	/// <summary>
	/// 以下代码用于监听账户汇总目录浏览按钮；
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void APath_Click(object sender, EventArgs e)
	{
		FolderBrowserDialog fb = new FolderBrowserDialog();
		fb.RootFolder = System.Environment.SpecialFolder.MyComputer;
		DialogResult sRetVal = fb.ShowDialog();
		// Cancel keeps the current path; any other result copies the selection, which raises
		// TextChanged and marks the paths as changed.
		if (sRetVal == DialogResult.Cancel)
		{
			return;
		}
		txtSLTradeReportPath.Text = fb.SelectedPath;
	}
	
	/// <summary>
	/// 以下代码用于监听数据目录浏览按钮，选定后重新载入列表；
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void btnBGSelect_Click(object sender, EventArgs e)
	{
		FolderBrowserDialog fb = new FolderBrowserDialog();
		fb.RootFolder = System.Environment.SpecialFolder.MyComputer;
		DialogResult sRetVal = fb.ShowDialog();
		if (sRetVal == DialogResult.Cancel)
		{
			return;
		}
		gpPath.Text = fb.SelectedPath;
		// Both grids are cleared and any removed tabs are restored at their original positions
		// before ReInit runs, so rows are not duplicated and ReInit decides again whether each tab
		// stays.
		this.hkGV.Rows.Clear();
		this.shGV.Rows.Clear();
		if (!this.TA.TabPages.Contains(tbpHK)) this.TA.TabPages.Insert(0, tbpHK);
		if (!this.TA.TabPages.Contains(tbpSH)) this.TA.TabPages.Insert(1, tbpSH);
		this.ReInit();
	}
	#endregion


	#region	其他配置
	/// <summary>
	/// 路径修改后标记变更并通知上层窗体；
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void txtHKPath_TextChanged(object sender, EventArgs e)
	{
		// Shared by all three path boxes; every edit marks the paths as changed and sends a
		// Modified message to the host, passing this page and the edited box.
		this.mChanged = true;
		this.mParent.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}

	/// <summary>
	/// 数据目录修改；
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void APathText_TextChanged(object sender, EventArgs e)
	{
		this.txtHKPath_TextChanged(sender, e);
	}
	#endregion


	private void shSelect_Click(object sender, EventArgs e)
	{
		Boolean ok = false;
		// The button text holds the toggle state: if it matches the string-table select text
		// (ignoring case), every row is checked and the text switches; otherwise every row is
		// unchecked and the text switches back.
		if (String.Compare(StringTable.LookupString(130614891), shSelect.Text, true) == 0)
		{
			ok = true;
			this.shSelect.Text = StringTable.LookupString(130578765);
		}
		else
		{
			this.shSelect.Text = StringTable.LookupString(130614891);
		}

		foreach (DataGridViewRow row in shGV.Rows)
		{
			if ((row.Cells[0]) != null)
				row.Cells[0].Value = ok;
		}
	}

	private void hkSelect_Click(object sender, EventArgs e)
	{
		Boolean ok = false;
		// Applies the same toggle as shSelect_Click to the first grid.
		if (String.Compare(StringTable.LookupString(130614891), hkSelect.Text, true) == 0)
		{
			ok = true;
			this.hkSelect.Text = StringTable.LookupString(130578765);
		}
		else
		{
			this.hkSelect.Text = StringTable.LookupString(130614891);
		}

		foreach (DataGridViewRow row in hkGV.Rows)
		{
			if ((row.Cells[0]) != null)
				row.Cells[0].Value = ok;
		}
	}

	/// <summary>
	/// 以下代码用于监听 导入；
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private void btnImport_Click(object sender, EventArgs e)
	{
		// Both Auto buttons post the same AutoImport event with no payload; the path boxes'
		// contents are not passed here.
		EventRouter.CallMainForm(EventKind.AutoImport, -1, this, null);
	}

	#endregion
}
