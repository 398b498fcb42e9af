/*
 * Edits named lists of exchange and ticker pairs kept as NameStore sections, showing one list at a
 * time in a grid beside a combo box of list names. The constructor builds the controls, picks or
 * creates the current list and fills the grid from the store. Grid edits, row removals and
 * list-button clicks set hasUnsavedChanges and report ContentChanged to the parent host. The host
 * drives saving and validation back through HandleFeedCommand: Save replaces a list's stored
 * entries with the grid rows, and IsValid checks tickers against the main form's watchlist.
 * wltitle tracks which list the grid shows, so a cancelled switch can restore the selection.
 */
using System;
using System.Drawing;
using System.Security;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

/// <summary>
/// Watchlist control
/// </summary>
sealed class WatchlistPanel : FormBase
{
    #region Methods
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parent">The parent interface.</param>
    internal WatchlistPanel(IWatchlistHost parent)
    {
        this.parent = parent;
        // InitializeComponent must run first, because InitializeCols fills cedit_wls and
        // cedit_wlb, which InitializeComponent creates and wires to their handlers.
        InitializeComponent();
        InitializeCols();
        // The panel starts with no pending changes once the stored list is in the grid.
        hasUnsavedChanges = false;
        // The edit and row-removal handlers are attached only after the initial load, so only
        // later user edits and removals count as changes.
        cedit_wls.CellEndEdit += new DataGridViewCellEventHandler(wls_CellValueChanged);
        cedit_wls.RowsRemoved += new DataGridViewRowsRemovedEventHandler(wls_RowRemoved);
        // Until this is set, cedit_wlb_SelectedIndexChanged reloads the grid without notifying the
        // parent.
        iLoaded = true;
    }

    /// <summary>
    /// Accessed from the parent.
    /// </summary>
    /// <param name="option">The action invoked.</param>
    /// <param name="setting">The value of the action.</param>
    /// <param name="p">Any implementation specific parameters.</param>
    /// <param name="d">Any implementation specific parameters.</param>
    /// <returns>A return value.</returns>
    public override object HandleFeedCommand(EventKind option, int setting, object p, object d)
    {
        object ret = null;
        // Logs entry and exit at debug level with the option passed in.
        Logger.WriteMessage(LogLevel.Debug, "String171", new object[] { option });
        EventKind opt = option;
        switch (opt)
        {
            // Only UIInternal is handled; any other kind returns null.
            case EventKind.UIInternal:
                ret = WatchListOptions(setting, d);
                break;
        }

        Logger.WriteMessage(LogLevel.Debug, "String172", new object[] { option });
        return ret;
    }

    /// <summary>
    /// Handles watchlist actions
    /// </summary>
    /// <param name="option">The action to take</param>
    /// <param name="d">Implementation specific parameters</param>
    /// <returns>True if successful, false otherwise</returns>
    private object WatchListOptions(int option, object d)
    {
        object ret = null;
        // The integer setting is read as an ActionKind. IsDiscardable and CanNavigateOut both save
        // pending edits and return Save's result, which is true on every path. CanNavigateIn is
        // always allowed, Activate returns IsValid's answer, and any other action yields null.
        ActionKind opt = (ActionKind)option;
        switch (opt)
        {
            case ActionKind.IsDiscardable:
                ret = Save();
                break;
            case ActionKind.CanNavigateIn:
                ret = true;
                break;
            case ActionKind.CanNavigateOut:
                ret = Save();
                break;
            case ActionKind.Activate:
                ret = IsValid();
                break;
        }

        return ret;
    }

    private void wls_RowRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
        // Any row removal marks the list dirty and tells the parent that content changed.
        hasUnsavedChanges = true;
        parent.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.ContentChanged, this, null);
    }

    private void wls_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        hasUnsavedChanges = true;
        parent.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.ContentChanged, this, null);
    }

    /// <summary>
    /// Initializes the columns
    /// </summary>
    private void InitializeCols()
    {
        // Column 0 is a combo column whose choices come from a BindingSource of ExchangeRegistry
        // feed names; column 1 is plain text for the ticker.
        List<string> cols = ExchangeRegistry.GetFeedNames();
        BindingSource bs = new BindingSource();
        DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
        foreach (string s in cols)
        {
            bs.Add(s);
        }

        combo.HeaderText = "Exchange";
        combo.DataSource = bs;
        this.cedit_wls.Columns.Add(combo);

        this.cedit_wls.Columns.Add("Ticker", "Ticker");
        cedit_wls.Columns[0].Width = 135;
        cedit_wls.Columns[1].Width = 135;

        // Picks the list to show: the stored current name, else the first section, else a new
        // section named Main. A fallback choice is saved back as the current name.
        string deflist = NameStore.GetCurrentName();

        List<string> wls = NameStore.ListSections();

        foreach (string s in wls)
        {
            this.cedit_wlb.Items.Add(s);
        }

        if (string.IsNullOrEmpty(deflist))
        {
            if (wls.Count > 0)
            {
                deflist = wls[0];
            }
            else
            {
                deflist = "Main";
                NameStore.CreateSection(deflist);
                this.cedit_wlb.Items.Add(deflist);
            }

            NameStore.SetCurrentName(deflist);
            // wltitle is set before SelectedItem, so the SelectedIndexChanged fired by the
            // assignment sees the same name and returns without reloading.
            this.wltitle = deflist;
            this.cedit_wlb.SelectedItem = deflist;
        }
        else
        {
            this.wltitle = deflist;
            this.cedit_wlb.SelectedItem = deflist;
        }

        // Column 0 gets each entry's group and column 1 its code, the same mapping
        // cedit_wlb_SelectedIndexChanged uses.
        List<ItemKey> list = NameStore.LoadEntries(deflist);
        foreach (ItemKey wli in list)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(cedit_wls);
            row.Cells[0].Value = wli.GetGroup();
            row.Cells[1].Value = wli.GetCode();
            cedit_wls.Rows.Add(row);
        }
    }

    /// <summary>
    /// Validates the watchlist
    /// </summary>
    /// <returns>Returns true if the watchlist is valid, false otherwise </returns>
    private bool IsValid()
    {
        // Problems are gathered into one message; an empty message means the list is valid.
        bool valid = true;
        string msg = string.Empty;
        string lst = Convert.ToString(this.cedit_wlb.SelectedItem);

        if (string.IsNullOrEmpty(lst))
        {
            msg += "No exchange selected.  Cannot submit.\n\n";
        }

        // slist holds the selected list's stored entries, and exist holds the watchlist the main
        // form returns for GetWatchlist.
        List<ItemKey> slist = NameStore.LoadEntries(lst);
        List<ItemKey> exist = (List<ItemKey>)EventRouter.CallMainForm(EventKind.GetWatchlist, -1, this, null);
        bool ex;
        foreach (DataGridViewRow row in cedit_wls.Rows)
        {
            bool ip = false;
            if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null)
            {
                // A ticker already saved in this list passes; a new one fails if the main form's
                // watchlist already holds it. Both comparisons ignore case. Example: grid text "
                // msft " is trimmed to "msft" and matches a stored "MSFT".
                string symbol = row.Cells[1].Value.ToString().Trim();
                foreach (ItemKey c in slist)
                {
                    if (String.Compare(c.GetCode(), symbol, true) == 0)
                    {
                        ip = true;
                        break;
                    }
                }

                if (!ip)
                {
                    ex = false;
                    foreach (ItemKey w in exist)
                    {
                        if (0 == String.Compare(w.GetCode(), symbol, true))
                        {
                            ex = true;
                            break;
                        }
                    }

                    if (ex)
                    {
                        msg += symbol + "\nDuplicated exist!\n\n";
                        // Scanning stops at the first duplicate, so the message names only one
                        // ticker.
                        break;
                    }
                }
            }
        }

        if (msg.Length > 0)
        {
            valid = false;
            MessageBox.Show(this, msg, "Exchange Error", MessageBoxButtons.OK);
        }

        return valid;
    }

    /// <summary>
    /// Saves the watchlist
    /// </summary>
    private bool Save()
    {

        // Without pending changes nothing is written.
        if (hasUnsavedChanges)
        {
            if (cedit_wlb.SelectedItem != null)
            {
                string list = cedit_wlb.SelectedItem.ToString();
                if (!string.IsNullOrEmpty(list))
                {
                    // Every stored entry of the selected list is removed first, then the complete
                    // grid rows are written back, so the store ends up matching the grid.
                    List<ItemKey> wlis = NameStore.LoadEntries(list);
                    foreach (ItemKey c in wlis)
                    {
                        NameStore.RemoveEntry(list, c.GetCode(), c.GetGroup());
                    }

                    int count = 0;
                    foreach (DataGridViewRow row in cedit_wls.Rows)
                    {
                        if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null)
                        {
                            // symbol holds the Exchange column and exch the Ticker column.
                            // AddEntry receives them in code-then-group order, the same order
                            // RemoveEntry uses.
                            string symbol = row.Cells[0].Value.ToString();
                            string exch = row.Cells[1].Value.ToString();
                            if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrEmpty(exch))
                            {
                                NameStore.AddEntry(list, exch, symbol);
                                count++;
                                // At most 200 rows are stored: with 250 complete rows, rows 201 to
                                // 250 are dropped.
                                if (count >= 200)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // The saved list becomes the store's current name, which InitializeCols opens
                    // next time.
                    NameStore.SetCurrentName(list);
                    hasUnsavedChanges = false;
                }
            }
            // Returns true whether or not anything was written.
            return true;
        }

        return true;
    }

    /// <summary>
    /// Add a new watchlist
    /// </summary>
    private void AddListb()
    {

        if (hasUnsavedChanges)
        {
            if (MessageBox.Show("There is unsaved changes, will submit changes and create new watchlist?", "Add list", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                return;
            }
        }

        NameInputDialog dlg = new NameInputDialog("Add exchange list", "Please enter exchange list name:", false);
        dlg.ShowDialog();
        if (dlg.IsCancelled())
        {
            return;
        }

        // Names are compared ignoring case, so "main" is rejected when "Main" exists.
        string list = dlg.GetInput();
        List<string> wlist = NameStore.ListSections();

        foreach (string s in wlist)
        {
            if (String.Compare(s, list, true) == 0)
            {
                MessageBox.Show("Same name of exchange list exist!");
                return;
            }
        }


        // Save runs while the old list is still selected, because it writes the grid into whatever
        // cedit_wlb shows. Selecting the new list then fires cedit_wlb_SelectedIndexChanged, and
        // after that the grid is cleared for the empty list.
        Save();
        NameStore.CreateSection(list);
        this.cedit_wlb.Items.Add(list);
        this.cedit_wlb.SelectedItem = list;

        wltitle = list;
        cedit_wls.Rows.Clear();
    }

    /// <summary>
    /// Remove a watchlist
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    private bool RemoveListb()
    {
        bool ret = false;
        if (cedit_wlb.SelectedItem != null)
        {
            // The last remaining list cannot be removed.
            if (cedit_wlb.Items.Count <= 1)
            {
                MessageBox.Show("Exchange list count cannot be zero.", StringTable.LookupString(130620167));
            }
            else
            {
                string list = cedit_wlb.SelectedItem.ToString();
                if (!string.IsNullOrEmpty(list))
                {
                    if (MessageBox.Show("Are you sure to remove exchange list: " + list, "CHECK", MessageBoxButtons.OKCancel) != DialogResult.Cancel)
                    {
                        // ret is RemoveSection's result. The combo entry is removed and the
                        // pending flag cleared whether or not that result is true.
                        ret = NameStore.RemoveSection(list);
                        cedit_wlb.Items.Remove(cedit_wlb.SelectedItem);
                        hasUnsavedChanges = false;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Add, remove, submit lists
    /// </summary>
    /// <param name="sender">Not used</param>
    /// <param name="e">Not used</param>
    private void listb_chmod(object sender, EventArgs e)
    {
        // Shared click handler of the Add List and Remove List buttons; any other sender is
        // ignored.
        System.Windows.Forms.Button button = sender as System.Windows.Forms.Button;
        if (button == null)
        {
            return;
        }
        if (button == cedit_wla)
        {
            AddListb();
            // Add marks the panel changed even when the dialog was cancelled or the name rejected.
            hasUnsavedChanges = true;
        }
        if (button == cedit_wlr)
        {
            // With no pending edits, a successful removal becomes the change to report. Otherwise
            // the flag is cleared once the user confirms, and stays set if the removal is refused
            // or cancelled.
            if (!hasUnsavedChanges)
            {
                hasUnsavedChanges = RemoveListb();
            }
            else
            {
                RemoveListb();
            }
        }

        // The parent is told only if something is still pending, with the clicked button as the
        // last argument.
        if (hasUnsavedChanges)
        {
            parent.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.ContentChanged, this, sender);
        }

    }

    private void cedit_wlb_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Every selection change lands here, including the assignments in InitializeCols and
        // AddListb and the revert below.
        if ((hasUnsavedChanges) && (DialogResult.Cancel == MessageBox.Show("There is unsaved changes, switch will discard your changes, continue?", "SAVE", MessageBoxButtons.OKCancel)))
        {
            // wltitle still holds the name of the list in the grid, so this puts the box back on
            // it. The flag is off meanwhile, so the re-entered handler asks nothing and returns.
            hasUnsavedChanges = false;
            cedit_wlb.SelectedItem = this.wltitle;
            hasUnsavedChanges = true;
            return;
        }

        hasUnsavedChanges = false;
        string lst = null;
        if (cedit_wlb.SelectedItem == null)
        {
            return;
        }
        lst = cedit_wlb.SelectedItem.ToString();
        if (string.IsNullOrEmpty(lst))
        {
            return;
        }

        // Re-selecting the list already in the grid, as the revert and the constructor do, leaves
        // the grid untouched. The comparison ignores case.
        if (String.Compare(this.wltitle, lst, true) == 0)
        {
            return;
        }
        // A real switch sets the flag, so a later Save rewrites the newly loaded list from the
        // grid.
        hasUnsavedChanges = true;
        this.wltitle = lst;

        List<ItemKey> wlist = NameStore.LoadEntries(lst);
        cedit_wls.Rows.Clear();
        foreach (ItemKey wli in wlist)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(cedit_wls);
            row.Cells[0].Value = wli.GetGroup();
            row.Cells[1].Value = wli.GetCode();
            cedit_wls.Rows.Add(row);
        }
        if (this.iLoaded)
        {
            parent.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.ContentChanged, this, null);
        }
    }

    private void wls_SelectedIndexChanged(object sender, EventArgs e)
    {

        string list = null;
        if (cedit_wlb.SelectedItem == null)
        {
            return;
        }

        list = cedit_wlb.SelectedItem.ToString();
        if (string.IsNullOrEmpty(list))
        {
            return;
        }

        // Nothing is written unless IsValid passes; IsValid shows its own message when it fails.
        if (!IsValid())
        {
            return;
        }
        // A SettingsException from CreateSection is logged and the write goes on.
        try
        {
            NameStore.CreateSection(list);
        }
        catch (SettingsException e2)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130574679), e2);
        }


        // This is the same replace-all write as Save, but without the 200-row cap and without
        // touching hasUnsavedChanges.
        List<ItemKey> wlis = NameStore.LoadEntries(list);
        foreach (ItemKey c in wlis)
        {
            NameStore.RemoveEntry(list, c.GetCode(), c.GetGroup());
        }

        foreach (DataGridViewRow row in cedit_wls.Rows)
        {
            if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null)
            {
                string symbol = row.Cells[0].Value.ToString();
                string exch = row.Cells[1].Value.ToString();
                if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrEmpty(exch))
                {
                    NameStore.AddEntry(list, exch, symbol);
                }
            }
        }
    }

    private void btn_upwl_Click(object sender, EventArgs e)
    {
        // The complete rows go to MappingEditorDialog as exchange-then-ticker pairs. Unless the
        // dialog is cancelled, the grid is rebuilt from the pairs it returns.
        MappingEditorDialog dialog = new MappingEditorDialog();
        List<string[]> wlst = new List<string[]>();
        foreach (DataGridViewRow row in cedit_wls.Rows)
        {
            if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null)
            {
                string exch = row.Cells[0].Value.ToString();
                string ticker = row.Cells[1].Value.ToString();
                if (!string.IsNullOrEmpty(exch) && !string.IsNullOrEmpty(ticker))
                {
                    string[] c = new string[2];
                    c[0] = exch;
                    c[1] = ticker;
                    wlst.Add(c);
                }
            }
        }

        dialog.SetMappings(wlst);
        // The dialog opens at the panel's own Location value.
        dialog.Location = new System.Drawing.Point(this.Location.X, this.Location.Y);
        if (dialog.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        wlst = dialog.GetMappings();
        cedit_wls.Rows.Clear();

        List<string> allcols = ExchangeRegistry.GetFeedNames();
        foreach (string[] c in wlst)
        {
            // An exchange that matches a feed name, ignoring case, is stored in upper case, so
            // "nyse" becomes "NYSE". An unmatched exchange is replaced by a looked-up default
            // string.
            string cexch = StringTable.LookupString(130629612);
            string ticker = c[1];
            foreach (string s in allcols)
            {
                if (0 == String.Compare(c[0], s, true))
                {
                    cexch = c[0].ToUpper();
                    break;
                }
            }

            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(cedit_wls);
            row.Cells[0].Value = cexch;
            row.Cells[1].Value = ticker;
            cedit_wls.Rows.Add(row);
        }

        // The rebuilt grid is marked unsaved and reported as changed content.
        hasUnsavedChanges = true;
        parent.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.ContentChanged, this, sender);
    }

    protected override void Dispose(bool disposing)
    {
        // The designer's component container is released, if present, before base class cleanup.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion


    /// <summary>
    /// The host that receives ContentChanged notifications from each edit path.
    /// </summary>
    private IWatchlistHost parent;
    /// <summary>
    /// True when the grid or the list set may differ from what was last saved. Save, AddListb and
    /// list switches consult it.
    /// </summary>
    private bool hasUnsavedChanges;
    /// <summary>
    /// Set only at the end of the constructor.
    /// </summary>
    private bool iLoaded;
    /// <summary>
    /// Name of the list the grid currently shows. It is kept apart from cedit_wlb so a cancelled
    /// switch can restore it.
    /// </summary>
    private string wltitle;
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel DesignPanel;
    private System.Windows.Forms.Panel FillPanel;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.ComboBox cedit_wlb;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DataGridView cedit_wls;
    private System.Windows.Forms.Button btn_upwl;
    private System.Windows.Forms.Button cedit_wla;
    private System.Windows.Forms.Button cedit_wlr;

    /// <summary>
    /// Builds the layout: the grid fills the left side, and a 97-pixel right panel holds the list
    /// combo box, the Remove List and Add List buttons and the Expand To Fill button. It also wires
    /// the combo box and button handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this.DesignPanel = new System.Windows.Forms.Panel();
        this.FillPanel = new System.Windows.Forms.Panel();
        this.cedit_wls = new System.Windows.Forms.DataGridView();
        this.panel2 = new System.Windows.Forms.Panel();
        this.panel1 = new System.Windows.Forms.Panel();
        this.btn_upwl = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.cedit_wla = new System.Windows.Forms.Button();
        this.cedit_wlr = new System.Windows.Forms.Button();
        this.cedit_wlb = new System.Windows.Forms.ComboBox();
        this.FillPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.cedit_wls)).BeginInit();
        this.panel2.SuspendLayout();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // DesignPanel
        // 
        this.DesignPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.DesignPanel.Location = new System.Drawing.Point(0, 279);
        this.DesignPanel.Name = "DesignPanel";
        this.DesignPanel.Size = new System.Drawing.Size(430, 0);
        this.DesignPanel.TabIndex = 2;
        // 
        // FillPanel
        // 
        this.FillPanel.Controls.Add(this.cedit_wls);
        this.FillPanel.Controls.Add(this.panel2);
        this.FillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.FillPanel.Location = new System.Drawing.Point(0, 0);
        this.FillPanel.Name = "FillPanel";
        this.FillPanel.Size = new System.Drawing.Size(430, 279);
        this.FillPanel.TabIndex = 3;
        // 
        // cedit_wls
        // 
        this.cedit_wls.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.cedit_wls.Dock = System.Windows.Forms.DockStyle.Fill;
        this.cedit_wls.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
        this.cedit_wls.Location = new System.Drawing.Point(0, 0);
        this.cedit_wls.Name = "cedit_wls";
        this.cedit_wls.Size = new System.Drawing.Size(333, 279);
        this.cedit_wls.TabIndex = 2;
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.panel1);
        this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
        this.panel2.Location = new System.Drawing.Point(333, 0);
        this.panel2.Name = "panel2";
        this.panel2.Size = new System.Drawing.Size(97, 279);
        this.panel2.TabIndex = 1;
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.btn_upwl);
        this.panel1.Controls.Add(this.label1);
        this.panel1.Controls.Add(this.cedit_wla);
        this.panel1.Controls.Add(this.cedit_wlr);
        this.panel1.Controls.Add(this.cedit_wlb);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel1.Location = new System.Drawing.Point(0, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(97, 279);
        this.panel1.TabIndex = 2;
        // 
        // btn_upwl
        // 
        this.btn_upwl.Location = new System.Drawing.Point(4, 154);
        this.btn_upwl.Name = "btn_upwl";
        this.btn_upwl.Size = new System.Drawing.Size(88, 37);
        this.btn_upwl.TabIndex = 1;
        this.btn_upwl.Text = "Expand To Fill";
        this.btn_upwl.UseVisualStyleBackColor = true;
        this.btn_upwl.Click += new System.EventHandler(this.btn_upwl_Click);
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(2, 7);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(72, 13);
        this.label1.TabIndex = 3;
        this.label1.Text = "Exchange lists";
        // 
        // cedit_wla
        // 
        this.cedit_wla.Location = new System.Drawing.Point(4, 85);
        this.cedit_wla.Name = "cedit_wla";
        this.cedit_wla.Size = new System.Drawing.Size(88, 23);
        this.cedit_wla.TabIndex = 2;
        this.cedit_wla.Text = "Add List";
        this.cedit_wla.UseVisualStyleBackColor = true;
        this.cedit_wla.Click += new System.EventHandler(this.listb_chmod);
        // 
        // cedit_wlr
        // 
        this.cedit_wlr.Location = new System.Drawing.Point(4, 63);
        this.cedit_wlr.Name = "cedit_wlr";
        this.cedit_wlr.Size = new System.Drawing.Size(88, 23);
        this.cedit_wlr.TabIndex = 2;
        this.cedit_wlr.Text = "Remove List";
        this.cedit_wlr.UseVisualStyleBackColor = true;
        this.cedit_wlr.Click += new System.EventHandler(this.listb_chmod);
        // 
        // cedit_wlb
        // 
        this.cedit_wlb.FormattingEnabled = true;
        this.cedit_wlb.Location = new System.Drawing.Point(0, 25);
        this.cedit_wlb.Name = "cedit_wlb";
        this.cedit_wlb.Size = new System.Drawing.Size(97, 21);
        this.cedit_wlb.TabIndex = 1;
        this.cedit_wlb.SelectedIndexChanged += new System.EventHandler(this.cedit_wlb_SelectedIndexChanged);
        // 
        // WatchListPage
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.FillPanel);
        this.Controls.Add(this.DesignPanel);
        this.Name = "WatchListPage";
        this.Size = new System.Drawing.Size(430, 279);
        this.FillPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.cedit_wls)).EndInit();
        this.panel2.ResumeLayout(false);
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.ResumeLayout(false);

    }
}
