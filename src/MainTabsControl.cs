/*
 * Shows one tab per ConfigEntry2 kept in ConfigStore, each holding a HistoryPanel built from the
 * entry, in a FATabStrip below a menu. The constructor loads the tabs, selects the first and sends
 * it a Focus command; the selection-changed handler repeats that for later selections. Menu items
 * add an entry through SettingsForm2 along with a new tab, remove the selected tab's entry after
 * confirmation, or create folders and reload every tab from the store.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed class MainTabsControl : FormBase
{
    private System.ComponentModel.IContainer components;
    private FarsiLibrary.Win.FATabStrip faTabStrip1;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
    /// <summary>
    /// Hidden panel passed to each HistoryPanel built here; frmMain_ImportClick sets it hidden
    /// again.
    /// </summary>
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.ToolStripMenuItem recentQueriesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem viewWinnersLosersLastDayToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem viewWinnersLosersToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem viewLast30DayVolumesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem scheduledJobsToolStripMenuItem;

    public MainTabsControl()
    {
        InitializeComponent();
        // Tabs are loaded before the selection handler is attached, so loading raises no Focus
        // call through it; the first tab is focused explicitly below.
        ReloadRecentQueries();

        faTabStrip1.TabStripItemSelectionChanged += new FarsiLibrary.Win.TabStripItemChangedHandler(faTabStrip1_TabStripItemSelectionChanged);

        if (faTabStrip1.Items.Count > 0)
        {
            FarsiLibrary.Win.FATabStripItem oFATabStripItem = faTabStrip1.Items[0];
            faTabStrip1.SelectedItem = oFATabStripItem;

            TabPage2 oTabPage = oFATabStripItem as TabPage2;
            if (oTabPage != null)
            {
                oTabPage.HandleFeedCommand(EventKind.Focus, -1, null, null);
            }
        }

        // Product ids 83 and 84 each hide two of the three recent-query items; the last-day item
        // is hidden for both.
        if (ClientTag.ProductId == 83)
        {
            viewWinnersLosersLastDayToolStripMenuItem.Visible = false;
            viewWinnersLosersToolStripMenuItem.Visible = false;
        }

        if (ClientTag.ProductId == 84)
        {
            viewWinnersLosersLastDayToolStripMenuItem.Visible = false;
            viewLast30DayVolumesToolStripMenuItem.Visible = false;
        }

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
        this.faTabStrip1 = new FarsiLibrary.Win.FATabStrip();
        this.menuStrip1 = new System.Windows.Forms.MenuStrip();
        this.scheduledJobsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.recentQueriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.viewLast30DayVolumesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.viewWinnersLosersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.viewWinnersLosersLastDayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.panel1 = new System.Windows.Forms.Panel();
        ((System.ComponentModel.ISupportInitialize)(this.faTabStrip1)).BeginInit();
        this.menuStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // faTabStrip1
        // 
        this.faTabStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.faTabStrip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        this.faTabStrip1.Location = new System.Drawing.Point(0, 24);
        this.faTabStrip1.Name = "faTabStrip1";
        this.faTabStrip1.Size = new System.Drawing.Size(408, 197);
        this.faTabStrip1.TabIndex = 0;
        this.faTabStrip1.Text = "faTabStrip1";
        // 
        // menuStrip1
        // 
        this.menuStrip1.BackColor = System.Drawing.Color.LightGray;
        this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.scheduledJobsToolStripMenuItem,
        this.recentQueriesToolStripMenuItem,
        this.importToolStripMenuItem});
        this.menuStrip1.Location = new System.Drawing.Point(0, 0);
        this.menuStrip1.Name = "menuStrip1";
        this.menuStrip1.Size = new System.Drawing.Size(408, 24);
        this.menuStrip1.TabIndex = 1;
        this.menuStrip1.Text = "menuStrip1";
        // 
        // scheduledJobsToolStripMenuItem
        // 
        this.scheduledJobsToolStripMenuItem.ForeColor = System.Drawing.Color.Blue;
        this.scheduledJobsToolStripMenuItem.Name = "scheduledJobsToolStripMenuItem";
        this.scheduledJobsToolStripMenuItem.Size = new System.Drawing.Size(119, 20);
        this.scheduledJobsToolStripMenuItem.Text = "Scheduled Jobs >>";
        this.scheduledJobsToolStripMenuItem.Click += new System.EventHandler(this.scheduledJobsToolStripMenuItem_Click);
        // 
        // recentQueriesToolStripMenuItem
        // 
        this.recentQueriesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.viewLast30DayVolumesToolStripMenuItem,
        this.viewWinnersLosersToolStripMenuItem,
        this.viewWinnersLosersLastDayToolStripMenuItem});
        this.recentQueriesToolStripMenuItem.ForeColor = System.Drawing.Color.Blue;
        this.recentQueriesToolStripMenuItem.Name = "recentQueriesToolStripMenuItem";
        this.recentQueriesToolStripMenuItem.Size = new System.Drawing.Size(133, 20);
        this.recentQueriesToolStripMenuItem.Text = "Recent Queries >>";
        // 
        // viewLast30DayVolumesToolStripMenuItem
        // 
        this.viewLast30DayVolumesToolStripMenuItem.ForeColor = System.Drawing.Color.Blue;
        this.viewLast30DayVolumesToolStripMenuItem.Name = "viewLast30DayVolumesToolStripMenuItem";
        this.viewLast30DayVolumesToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
        this.viewLast30DayVolumesToolStripMenuItem.Text = "View Last 30 Day Volumes...";
        this.viewLast30DayVolumesToolStripMenuItem.Click += new System.EventHandler(this.viewLast30DayVolumesToolStripMenuItem_Click);
        // 
        // viewWinnersLosersToolStripMenuItem
        // 
        this.viewWinnersLosersToolStripMenuItem.BackColor = System.Drawing.SystemColors.Control;
        this.viewWinnersLosersToolStripMenuItem.ForeColor = System.Drawing.Color.Blue;
        this.viewWinnersLosersToolStripMenuItem.Name = "viewWinnersLosersToolStripMenuItem";
        this.viewWinnersLosersToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
        this.viewWinnersLosersToolStripMenuItem.Text = "View Winners && Losers...";
        this.viewWinnersLosersToolStripMenuItem.Click += new System.EventHandler(this.viewWinnersLosersToolStripMenu_Click);
        // 
        // viewWinnersLosersLastDayToolStripMenuItem
        // 
        this.viewWinnersLosersLastDayToolStripMenuItem.ForeColor = System.Drawing.Color.Blue;
        this.viewWinnersLosersLastDayToolStripMenuItem.Name = "viewWinnersLosersLastDayToolStripMenuItem";
        this.viewWinnersLosersLastDayToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
        this.viewWinnersLosersLastDayToolStripMenuItem.Text = "View Winners && Losers (Last Day)...";
        this.viewWinnersLosersLastDayToolStripMenuItem.Click += new System.EventHandler(this.viewWinnersLosersLastDayToolStripMenuItem_Click);
        // 
        // importToolStripMenuItem
        // 
        this.importToolStripMenuItem.ForeColor = System.Drawing.Color.Blue;
        this.importToolStripMenuItem.Name = "importToolStripMenuItem";
        this.importToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
        this.importToolStripMenuItem.Text = "Import";
        this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripMenuItem_Click);
        // 
        // panel1
        // 
        this.panel1.Location = new System.Drawing.Point(0, 24);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(147, 61);
        this.panel1.TabIndex = 0;
        this.panel1.Visible = false;
        // 
        // frmMain
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.faTabStrip1);
        this.Controls.Add(this.menuStrip1);
        this.Name = "frmMain";
        this.Size = new System.Drawing.Size(408, 221);
        ((System.ComponentModel.ISupportInitialize)(this.faTabStrip1)).EndInit();
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Acts on no command and returns null; only the two debug lines run.
    /// </summary>
    public override object HandleFeedCommand(EventKind dat, int i, object objParent, object strValue)
    {
        object objReturn = null;

        Logger.WriteMessage(LogLevel.Debug, "Begin: frmMain::ABCallExternal: enCallType: {0}", dat);
        Logger.WriteMessage(LogLevel.Debug, "End: frmMain::ABCallExternal: enCallType: {0}", dat);

        return objReturn;
    }

    private void faTabStrip1_TabStripItemSelectionChanged(FarsiLibrary.Win.TabStripItemChangedEventArgs e)
    {
        TabPage2 oTabPage = faTabStrip1.SelectedItem as TabPage2;
        if (oTabPage != null)
        {
            oTabPage.HandleFeedCommand(EventKind.Focus, -1, null, null);
        }
    }

    /// <summary>
    /// Rebuilds every tab from ConfigStore. The strip is cleared first, so a null or empty store
    /// leaves no tabs, and the closing handler is attached only when at least one entry exists.
    /// Example: value X, category Y and the first scope string give the name "[TOP10 X - Y"; an
    /// unmatched scope leaves "X - Y". Unlike the add handlers, this also prefixes the third scope
    /// string with "[SQL".
    /// </summary>
    private void ReloadRecentQueries()
    {
        List<ConfigEntry2> oHistory = ConfigStore.LoadEntries();
        faTabStrip1.Items.Clear();

        if (oHistory != null)
        {
            if (oHistory.Count == 0)
            {
                return;
            }

            // Removed first so a reload does not attach the handler twice and ask twice.
            faTabStrip1.TabStripItemClosing -= new FarsiLibrary.Win.TabStripItemClosingHandler(faTabStrip1_TabStripItemClosing);
            faTabStrip1.TabStripItemClosing += new FarsiLibrary.Win.TabStripItemClosingHandler(faTabStrip1_TabStripItemClosing);

            foreach (ConfigEntry2 oEntry in oHistory)
            {
                string sTabName = oEntry.GetValue() + " - " + oEntry.GetCategory();

                if (string.Compare(oEntry.GetScope(), StringTable.LookupString(130624841), true) == 0)
                {
                    sTabName = "[TOP10 " + sTabName;
                }
                else if (string.Compare(oEntry.GetScope(), StringTable.LookupString(130621623), true) == 0)
                {
                    sTabName = "[CHARTS " + sTabName;
                }
                else if (string.Compare(oEntry.GetScope(), StringTable.LookupString(130621863), true) == 0)
                {
                    sTabName = "[SQL " + sTabName;
                }

                // Key, value, category and scope fill the same argument positions that the add
                // handlers fill with symbol, product, exchange and region.
                HistoryPanel oHistoryPanel = new HistoryPanel(panel1, oEntry.GetKey(), oEntry.GetValue(), oEntry.GetCategory(), oEntry.GetScope());

                TabPage2 oTabPage = new TabPage2(sTabName, oHistoryPanel);
                faTabStrip1.Items.Add(oTabPage);
            }
        }
    }

    /// <summary>
    /// The store entry, keyed by the panel's symbol, is removed only when the user answers Yes. A
    /// tab that is not a TabPage2 holding a HistoryPanel is skipped.
    /// </summary>
    private void faTabStrip1_TabStripItemClosing(FarsiLibrary.Win.TabStripItemClosingEventArgs e)
    {
        TabPage2 oTabPage = e.Item as TabPage2;
        if (oTabPage == null)
        {
            return;
        }

        HistoryPanel oHistoryPanel = oTabPage.GetControl() as HistoryPanel;

        if (oHistoryPanel == null)
        {
            return;
        }

        if (System.Windows.Forms.MessageBox.Show("Are you sure you want to close Query Tab for : " + oHistoryPanel.GetSymbol() + " ?", "LordaTia Close Tab", MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
            ConfigStore.RemoveEntry(oHistoryPanel.GetSymbol());
        }
    }

    /// <summary>
    /// With a false flag and a SettingsForm2 sender, saves the form's four selections and adds a
    /// tab. A true flag, or a sender of another type, only hides panel1.
    /// </summary>
    private void frmMain_ImportClick(object sender, bool CheckCloseTab)
    {
        if (CheckCloseTab == false)
        {
            SettingsForm2 oSettingsForm = sender as SettingsForm2;

            if (oSettingsForm != null)
            {
                string strSymbol = oSettingsForm.GetSymbolText();
                string strProduct = oSettingsForm.GetSelectedProduct();
                string strExchange = oSettingsForm.GetSelectedExchange();
                string strRegion = oSettingsForm.GetSelectedRegion();
                ConfigStore.SetEntry(strSymbol, strProduct, strExchange, strRegion);

                string sTabName = strProduct + " - " + strExchange;

                if (string.Compare(strRegion, StringTable.LookupString(130624841), true) == 0)
                {
                    sTabName = "[TOP10 " + sTabName;
                }
                else if (string.Compare(strRegion, StringTable.LookupString(130621623), true) == 0)
                {
                    sTabName = "[CHARTS " + sTabName;
                }

                // Here the panel is added to the tab's Controls and docked by hand, while the
                // other add paths pass it to the TabPage2 constructor.
                TabPage2 oTabPage = new TabPage2(sTabName);
                HistoryPanel oHistoryPanel = new HistoryPanel(panel1, strSymbol, strProduct, strExchange, strRegion);
                oTabPage.Controls.Add(oHistoryPanel);
                oHistoryPanel.Dock = DockStyle.Fill;
                faTabStrip1.Items.Add(oTabPage);
            }
        }

        panel1.Visible = false;
    }

    private void scheduledJobsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SettingsForm2 oSettingsForm = new SettingsForm2();
        // Cancel leaves both the store and the tabs unchanged; any other result saves the entry
        // and adds a tab.
        if (oSettingsForm.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        string strSymbol = oSettingsForm.GetSymbolText();
        string strProduct = oSettingsForm.GetSelectedProduct();
        string strExchange = oSettingsForm.GetSelectedExchange();
        string strRegion = oSettingsForm.GetSelectedRegion();
        ConfigStore.SetEntry(strSymbol, strProduct, strExchange, strRegion);

        string sTabName = strProduct + " - " + strExchange;

        if (string.Compare(strRegion, StringTable.LookupString(130624841), true) == 0)
        {
            sTabName = "[TOP10 " + sTabName;
        }
        else if (string.Compare(strRegion, StringTable.LookupString(130621623), true) == 0)
        {
            sTabName = "[CHARTS " + sTabName;
        }

        HistoryPanel oHistoryPanel = new HistoryPanel(panel1, strSymbol, strProduct, strExchange, strRegion);
        TabPage2 oTabPage = new TabPage2(sTabName, oHistoryPanel);
        faTabStrip1.Items.Add(oTabPage);
    }

    private void importToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // This handler removes a tab: after Yes it deletes the panel's symbol from ConfigStore,
        // then the tab from the strip. No, or a tab without a HistoryPanel, changes nothing.
        FarsiLibrary.Win.FATabStripItem oFATabStripItem = faTabStrip1.SelectedItem;
        TabPage2 oTabPage = oFATabStripItem as TabPage2;
        if (oTabPage == null)
        {
            return;
        }

        HistoryPanel oHistoryPanel = oTabPage.GetControl() as HistoryPanel;
        if (oHistoryPanel == null)
        {
            return;
        }

        if (System.Windows.Forms.MessageBox.Show(StringTable.LookupString(130645682) + oHistoryPanel.GetSymbol(), StringTable.LookupString(130645585), MessageBoxButtons.YesNo) == DialogResult.No)
        {
            return;
        }

        ConfigStore.RemoveEntry(oHistoryPanel.GetSymbol());
        faTabStrip1.Items.Remove(oFATabStripItem);
    }

    private void viewLast30DayVolumesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The three view handlers differ only in which StorageInitializer folder method they call;
        // each then rebuilds all tabs from the store.
        StorageInitializer.CreateAppFolders();
        ReloadRecentQueries();
    }

    private void viewWinnersLosersToolStripMenu_Click(object sender, EventArgs e)
    {
        StorageInitializer.CreateArchiveFolders();
        ReloadRecentQueries();
    }

    private void viewWinnersLosersLastDayToolStripMenuItem_Click(object sender, EventArgs e)
    {
        StorageInitializer.CreateLogFolders();
        ReloadRecentQueries();
    }

    /// <summary>
    /// Its signature matches frmMain_ImportClick: a sender plus the close-tab flag.
    /// </summary>
    internal delegate void EditorClosedHandler(object sender, bool checkCloseTab);
}
