/*
 * Lets the user build named symbol groups for one instrument type. Available symbols come from the
 * main form and are filtered by the category radio buttons. Checking a symbol in
 * lvwAvailableSymbols adds it to lvwSelectedSymbols, which holds the current category only, and to
 * lvwSelectedSymbolsInGroup, which holds every category, each entry tagged with a ListViewGroup; a
 * limit from the registration settings caps the count. Choosing a group in lstGroups makes it the
 * store's default and reloads both lists from SymbolStore, and OK and Apply write
 * lvwSelectedSymbolsInGroup back as category-plus-symbol keys. Adding or deleting a group writes
 * to SymbolStore at once. SampleState holds two floats and a start time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// btnOK_Click and btnCancel_Click set DialogResult, which closes the form when it is shown with
/// ShowDialog.
/// </summary>
internal sealed class SymbolPickerForm2 : Form
{
    #region Declarations

    /// <summary>
    /// Set in LoadSymbolList when the registration provider flags include EntryKind.Trial.
    /// </summary>
    private bool isTrial = false;
    /// <summary>
    /// Only the Combo value changes behaviour: in LoadSymbolList it switches instrumentType to
    /// InstrumentType.Combo.
    /// </summary>
    private EntryKind mgDisplayMode;
    private bool pauseEventHandling;
    /// <summary>
    /// Maps each symbol to a category name. These names are the same strings used as ListViewGroup
    /// names and returned by GetSelectedGroupName, so a single equality test links them.
    /// </summary>
    private Dictionary<string, string> availableSymbolList;
    /// <summary>
    /// Category last loaded into lvwAvailableSymbols. grpGroupTypeList_CheckedChanged rebuilds that
    /// list only when the radio selection differs from this value, so setting it to null forces a
    /// rebuild.
    /// </summary>
    private string filteredGroup;
    /// <summary>
    /// True while grpGroupTypeList_CheckedChanged re-checks items, so that
    /// lvwAvailableSymbols_ItemCheck skips the count limit for symbols already in the group.
    /// </summary>
    private bool refreshingList;
    /// <summary>
    /// Stays INVALID unless the display mode is Combo. It selects which set of groups SymbolStore
    /// reads and writes.
    /// </summary>
    private InstrumentType instrumentType = InstrumentType.INVALID;
    /// <summary>
    /// Upper bound on the entries in lvwSelectedSymbolsInGroup. It is 5 until LoadSymbolList
    /// replaces it with the registration value.
    /// </summary>
    private int maxSymbolCount = 5;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ListView lvwAvailableSymbols;
    /// <summary>
    /// Checked symbols of the current category only; it is cleared whenever the category or the
    /// group changes.
    /// </summary>
    private System.Windows.Forms.ListView lvwSelectedSymbols;
    private System.Windows.Forms.ColumnHeader colAvailableSymbols;
    private System.Windows.Forms.ColumnHeader colSelectedSymbols;
    private System.Windows.Forms.Button btnRestore;
    private System.Windows.Forms.Button btnRemoveAll;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnDeleteGroup;
    private System.Windows.Forms.Button btnAddGroup;
    private System.Windows.Forms.ComboBox lstGroups;
    /// <summary>
    /// Holds the group's symbols from every category, each tagged with one of the five
    /// ListViewGroups. This is the list UpdateSymbolList saves.
    /// </summary>
    private System.Windows.Forms.ListView lvwSelectedSymbolsInGroup;
    private System.Windows.Forms.ColumnHeader colSymbolsInGroup;
    private System.Windows.Forms.GroupBox grpGroupTypeList;
    private System.Windows.Forms.RadioButton rbStock;
    private System.Windows.Forms.RadioButton rbCommodity;
    private System.Windows.Forms.RadioButton rbFuture;
    private System.Windows.Forms.RadioButton rbSector;
    private System.Windows.Forms.RadioButton rbIndex;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.ListViewGroup grpIndex;
    private System.Windows.Forms.ListViewGroup grpSector;
    private System.Windows.Forms.ListViewGroup grpStock;
    private System.Windows.Forms.ListViewGroup grpFuture;
    private System.Windows.Forms.ListViewGroup grpCommodity;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnApply;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label7;

    #endregion

    #region Constructor

    internal SymbolPickerForm2(IWatchlistHost host, EntryKind mgDisplayMode)
    {
        // Stored before LoadSymbolList runs, because that method reads it to choose the instrument
        // type.
        this.mgDisplayMode = mgDisplayMode;
        this.InitializeComponent();

        // The ListViewGroups are built after InitializeComponent and before LoadSymbolList,
        // because loading a group assigns items to them.
        this.grpIndex = new System.Windows.Forms.ListViewGroup(
                                    StringTable.LookupString(130621893),
                                    System.Windows.Forms.HorizontalAlignment.Left);
        this.grpSector = new System.Windows.Forms.ListViewGroup(
                                    StringTable.LookupString(130621552),
                                    System.Windows.Forms.HorizontalAlignment.Left);
        this.grpStock = new System.Windows.Forms.ListViewGroup(
                                    StringTable.LookupString(130621457),
                                    System.Windows.Forms.HorizontalAlignment.Left);
        this.grpFuture = new System.Windows.Forms.ListViewGroup(
                                    StringTable.LookupString(130621848),
                                    System.Windows.Forms.HorizontalAlignment.Left);
        this.grpCommodity = new System.Windows.Forms.ListViewGroup(
                                    StringTable.LookupString(130621499),
                                    System.Windows.Forms.HorizontalAlignment.Left);

        // Each Name is the category key compared with SymbolStore and availableSymbolList values;
        // Header is only the caption shown.
        this.grpIndex.Header = StringTable.LookupString(130621893);
        this.grpIndex.Name = StringTable.LookupString(130640281);

        this.grpSector.Header = StringTable.LookupString(130621552);
        this.grpSector.Name = StringTable.LookupString(130629295);

        this.grpStock.Header = StringTable.LookupString(130621457);
        this.grpStock.Name = StringTable.LookupString(130640301);

        this.grpFuture.Header = StringTable.LookupString(130621848);
        this.grpFuture.Name = StringTable.LookupString(130550392);

        this.grpCommodity.Header = StringTable.LookupString(130621499);
        this.grpCommodity.Name = StringTable.LookupString(130550780);

        this.lvwSelectedSymbolsInGroup.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
        this.grpIndex, 
        this.grpSector,
        this.grpStock,
        this.grpFuture,
        this.grpCommodity});

        LoadSymbolList();
        this.pauseEventHandling = false;
    }

    #endregion

    #region Local Function

    /// <summary>
    /// Reads the registration settings and the available symbols, and makes sure at least one group
    /// exists for instrumentType. It then fills lstGroups, selects the default group, wires the
    /// handlers and loads that group once by an explicit call.
    /// </summary>
    private void LoadSymbolList()
    {
        QuoteSettings regInfo = null;
        // Polls the main form until it returns QuoteSettings. There is no retry limit, so
        // construction waits here until that happens.
        while (regInfo == null)
            regInfo = EventRouter.CallMainForm(
             EventKind.GetRegistrationInfo, -1, this, null) as QuoteSettings;

        if (regInfo != null)
        {
            if ((regInfo.GetProvider() & EntryKind.Trial) == EntryKind.Trial)
                isTrial = true;
        }

        // The value from GetRefreshMinutes becomes the symbol limit shown in label4; for example,
        // 10 lets ten entries into lvwSelectedSymbolsInGroup.
        maxSymbolCount = regInfo.GetRefreshMinutes();
        label4.Text = maxSymbolCount.ToString();
        // ListView.Clear removes the columns as well as the items, so a column is added back to
        // each list.
        this.lvwAvailableSymbols.Clear();
        this.lvwAvailableSymbols.Columns.Add(
            StringTable.LookupString(130629304), 150, HorizontalAlignment.Left);

        this.lvwSelectedSymbols.Clear();
        this.lvwSelectedSymbols.Columns.Add(
            StringTable.LookupString(130629304), 150, HorizontalAlignment.Left);

        EventKind theEvent = EventKind.GetAvailableSymbolList;

        if (mgDisplayMode == EntryKind.Combo)
            this.instrumentType = InstrumentType.Combo;

        // The lookup argument is LookupKind.Combo whatever the display mode. The result is used as
        // a map from symbol to category.
        this.availableSymbolList = EventRouter.CallMainForm(theEvent,
                        (int)LookupKind.Combo, this, null)
                        as Dictionary<string, string>;

        this.lvwSelectedSymbols.HeaderStyle = ColumnHeaderStyle.None;
        this.lvwAvailableSymbols.HeaderStyle = ColumnHeaderStyle.None;

        List<string> availableGroupIdList =
            SymbolStore.ReadSymbolNames(this.instrumentType);
        // With no stored groups, one group with a fixed name is created, made the default and read
        // back; the later fallback to availableGroupIdList[0] relies on this leaving at least one
        // name.
        if (availableGroupIdList == null || availableGroupIdList.Count == 0)
        {
            SymbolStore.ClearSymbols(this.instrumentType, StringTable.LookupString(130628915));
            SymbolStore.SetDefaultSymbol(this.instrumentType, StringTable.LookupString(130628915));
            availableGroupIdList = SymbolStore.ReadSymbolNames(this.instrumentType);
        }

        foreach (string groupName in availableGroupIdList)
        {
            this.lstGroups.Items.Add(groupName);
        }

        string activeGroupName =
            SymbolStore.GetDefaultSymbol(this.instrumentType);
        // With no stored default, the first group becomes the default, both in the store and in
        // the combo.
        if (string.IsNullOrEmpty(activeGroupName))
        {
            SymbolStore.SetDefaultSymbol(this.instrumentType,
                availableGroupIdList[0]);
            activeGroupName = availableGroupIdList[0];
        }
        // The selection is set before SelectedIndexChanged is subscribed, so this assignment does
        // not load the group. The explicit call after the subscriptions loads it, once.
        this.lstGroups.SelectedItem = activeGroupName;
        this.lstGroups.SelectedIndexChanged +=
                new EventHandler(lstGroups_SelectedIndexChanged);
        this.lvwAvailableSymbols.ItemCheck +=
                new ItemCheckEventHandler(lvwAvailableSymbols_ItemCheck);

        this.lstGroups_SelectedIndexChanged(this, new EventArgs());
    }

    /// <summary>
    /// Raised before the check state changes, so writing e.NewValue vetoes the change. Checking
    /// adds the symbol to lvwSelectedSymbols and, under the current category's ListViewGroup, to
    /// lvwSelectedSymbolsInGroup; unchecking removes it from both. FindItem lookups keep either
    /// list free of duplicates.
    /// </summary>
    private void lvwAvailableSymbols_ItemCheck(Object sender,
        ItemCheckEventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553450), new object[] { });

        int symbolcount = maxSymbolCount;

        ListViewItem lvi = this.lvwAvailableSymbols.Items[e.Index];

        string text = null;
        text = StringTable.LookupString(130553798) + symbolcount.ToString() + StringTable.LookupString(130553829);

        if (e.NewValue == CheckState.Checked)
        {
            // The limit counts every category in the group. With maxSymbolCount 5 and five
            // entries, checking a sixth gives 6 > 5, so the message is shown and the item stays
            // unchecked. Re-checks during refreshingList pass, since those symbols are already
            // counted.
            if (this.lvwSelectedSymbolsInGroup.Items.Count + 1 > symbolcount && !refreshingList)
            {
                MessageBox.Show(text, StringTable.LookupString(130553758));
                e.NewValue = CheckState.Unchecked;
            }
            else
            {
                ListViewItem newItem = FindItem(this.lvwSelectedSymbols, lvi.Text);
                if (newItem == null)
                {
                    newItem = new ListViewItem(lvi.Text);
                    this.lvwSelectedSymbols.Items.Add(newItem);
                }

                ListViewItem newItem2 = FindItem(this.lvwSelectedSymbolsInGroup, lvi.Text);
                if (newItem2 == null)
                {
                    newItem2 = new ListViewItem(lvi.Text);
                    // GetSelectedGroup returns the ListViewGroup whose Name matches the shown
                    // category, so the saved key records that category.
                    ListViewGroup selectedGroup = GetSelectedGroup();
                    newItem2.Group = selectedGroup;
                    this.lvwSelectedSymbolsInGroup.Items.Add(newItem2);
                }
            }
        }
        else
        {
            ListViewItem temp = FindItem(this.lvwSelectedSymbols, lvi.Text);
            if (temp != null)
                this.lvwSelectedSymbols.Items.Remove(temp);

            ListViewItem temp2 = FindItem(this.lvwSelectedSymbolsInGroup, lvi.Text);
            if (temp2 != null)
                this.lvwSelectedSymbolsInGroup.Items.Remove(temp2);
        }

        // label2 counts the whole group, and label6 counts only the current category's picks.
        label2.Text = lvwSelectedSymbolsInGroup.Items.Count.ToString();
        label6.Text = lvwSelectedSymbols.Items.Count.ToString();
    }

    private bool DoValidation()
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553730), new object[] { });
        bool result = true;
        string errMsg = string.Empty;
        if (errMsg.Length > 0)
        {
            result = false;
            MessageBox.Show(this, errMsg, StringTable.LookupString(130553790), MessageBoxButtons.OK);
        }

        return result;
    }

    /// <summary>
    /// Saves each entry in lvwSelectedSymbolsInGroup as its ListViewGroup name, then a separator
    /// string, then the symbol; category key K and symbol S give K + separator + S. WriteSymbols
    /// takes no group name, so the group written is the one lstGroups_SelectedIndexChanged made the
    /// default. The result is always true.
    /// </summary>
    private bool UpdateSymbolList()
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553682), new object[] { });
        List<string> symbolListInGroups = new List<string>();
        foreach (ListViewItem item in this.lvwSelectedSymbolsInGroup.Items)
        {
            string keyItem = item.Group.Name + StringTable.LookupString(130629322) + item.Text;
            symbolListInGroups.Add(keyItem);
        }

        SymbolStore.WriteSymbols(
            this.instrumentType, symbolListInGroups);
        this.pauseEventHandling = false;

        return true;
    }

    /// <summary>
    /// Drops only the current category's picks: each symbol in lvwSelectedSymbols is unchecked in
    /// the available list and removed from the group list. Other categories' entries in
    /// lvwSelectedSymbolsInGroup stay. Nothing is saved until OK or Apply.
    /// </summary>
    void btnRestore_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553676), new object[] { });
        foreach (ListViewItem item in this.lvwSelectedSymbols.Items)
        {
            ListViewItem lvi = FindItem(this.lvwAvailableSymbols, item.Text);
            if (lvi != null)
                lvi.Checked = false;

            ListViewItem temp = FindItem(this.lvwSelectedSymbolsInGroup, item.Text);
            if (temp != null)
                this.lvwSelectedSymbolsInGroup.Items.Remove(temp);
        }

        this.lvwSelectedSymbols.Items.Clear();

        label2.Text = lvwSelectedSymbolsInGroup.Items.Count.ToString();
        label6.Text = lvwSelectedSymbols.Items.Count.ToString();
    }

    void lvwSelectedSymbols_SelectedIndexChanged(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553722), new object[] { });
        if (this.lvwSelectedSymbols.SelectedItems.Count > 0)
        {
            this.btnRestore.Enabled = true;
            return;
        }

        this.btnRestore.Enabled = true;
    }

    /// <summary>
    /// Empties the whole group on screen, every category included, unlike btnRestore_Click. The
    /// store changes only on OK or Apply.
    /// </summary>
    void btnRemoveAll_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553603), new object[] { });
      
        foreach (ListViewItem item in this.lvwAvailableSymbols.Items)
        {
            item.Checked = false;
        }

        this.lvwSelectedSymbols.Items.Clear();
        this.lvwSelectedSymbolsInGroup.Items.Clear();

        label2.Text = lvwSelectedSymbolsInGroup.Items.Count.ToString();
        label6.Text = lvwSelectedSymbols.Items.Count.ToString();
    }

    /// <summary>
    /// Creates an empty group in SymbolStore at once, makes it the default and selects it.
    /// Selecting it raises lstGroups_SelectedIndexChanged, which reloads the now empty lists.
    /// </summary>
    void btnAddGroup_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130553659), new object[] { });

        this.pauseEventHandling = false;

        NameInputDialog dlg = new NameInputDialog(
            StringTable.LookupString(130574559),
            StringTable.LookupString(130574582),
            false);
        dlg.ShowDialog();
        if (!dlg.IsCancelled())
        {
            string newGroupName = dlg.GetInput();
            List<string> availableGroupIdList =
                SymbolStore.ReadSymbolNames(this.instrumentType);
            // Names are compared with the stored groups ignoring case, so a name that differs only
            // in case is rejected.
            foreach (string existingGroup in availableGroupIdList)
            {
                if (string.Compare(existingGroup, newGroupName, true) == 0)
                {
                    MessageBox.Show(StringTable.LookupString(130574573));
                    return;
                }
            }

            SymbolStore.WriteSymbolsTo(this.instrumentType, newGroupName,
                new List<string>());
            SymbolStore.SetDefaultSymbol(this.instrumentType, newGroupName);
            this.lstGroups.Items.Add(newGroupName);
            this.lstGroups.SelectedItem = newGroupName;

            this.lvwSelectedSymbols.Items.Clear();
            this.label6.Text = this.lvwSelectedSymbols.Items.Count.ToString();
        }
    }

    /// <summary>
    /// Deletes the selected group from SymbolStore after the user confirms. The method refuses when
    /// lstGroups holds one entry or fewer, so deleting through it always leaves at least one group.
    /// </summary>
    void btnDeleteGroup_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574472), new object[] { });
        bool deletionSuccessful = false;
        if (this.lstGroups.SelectedItem == null)
            return;

        if (this.lstGroups.Items.Count <= 1)
        {
            MessageBox.Show(StringTable.LookupString(130574505),
                StringTable.LookupString(130620167));
            return;
        }

        string groupName = this.lstGroups.SelectedItem.ToString();
        if (string.IsNullOrEmpty(groupName))
            return;

        if (MessageBox.Show(
            StringTable.LookupString(130574410)
            + groupName, StringTable.LookupString(130574456),
            MessageBoxButtons.OKCancel)
            == DialogResult.Cancel)
        {
            return;
        }

        deletionSuccessful = SymbolStore.RemoveSymbol(
                    this.instrumentType, groupName);
        // A failed store removal leaves the combo unchanged, so the combo keeps matching the
        // store.
        if (deletionSuccessful == false)
            return;

        this.pauseEventHandling = false;
        this.lstGroups.Items.Remove(this.lstGroups.SelectedItem);
        // Selecting index 0 loads the first remaining group through
        // lstGroups_SelectedIndexChanged, which also makes it the default.
        this.lstGroups.SelectedIndex = 0;
        this.pauseEventHandling = false;
    }

    /// <summary>
    /// Makes the chosen group the store's default. It then rebuilds lvwSelectedSymbolsInGroup from
    /// that group's stored symbol-to-category map and refreshes the available list.
    /// </summary>
    void lstGroups_SelectedIndexChanged(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574353), new object[] { });

        this.pauseEventHandling = false;

        string groupName = null;
        if (this.lstGroups.SelectedItem == null)
            return;

        groupName = this.lstGroups.SelectedItem.ToString();
        if (string.IsNullOrEmpty(groupName))
            return;

        SymbolStore.SetDefaultSymbol(this.instrumentType, groupName);
        Dictionary<string, string> symbols = SymbolStore.BuildSymbolMap(groupName);

        this.lvwAvailableSymbols.Items.Clear();
        this.lvwSelectedSymbols.Items.Clear();
        this.lvwSelectedSymbolsInGroup.Items.Clear();
        label2.Text = lvwSelectedSymbolsInGroup.Items.Count.ToString();
        label6.Text = lvwSelectedSymbols.Items.Count.ToString();
       
        ListViewItem selectedGroupItem;
        foreach (string symbol in symbols.Keys)
        {
            // A stored symbol is shown only if the main form still lists it and its category
            // matches one of the five keys. Other symbols are dropped here and so are absent from
            // the next save.
            if (availableSymbolList.ContainsKey(symbol))
            {
                selectedGroupItem = new ListViewItem(symbol);
                ListViewGroup checkedGroup = null;
                string groupType = symbols[symbol];
                if (groupType != null)
                {
                    if (groupType == StringTable.LookupString(130550392))
                        checkedGroup = this.grpFuture;
                    else if (groupType == StringTable.LookupString(130550780))
                        checkedGroup = this.grpCommodity;
                    else if (groupType == StringTable.LookupString(130629295))
                        checkedGroup = this.grpSector;
                    else if (groupType == StringTable.LookupString(130640281))
                        checkedGroup = this.grpIndex;
                    else if (groupType == StringTable.LookupString(130640301))
                        checkedGroup = this.grpStock;
                }

                if (checkedGroup != null)
                {
                    selectedGroupItem.Group = checkedGroup;
                    this.lvwSelectedSymbolsInGroup.Items.Add(selectedGroupItem);
                }
            }
        }

        // Clearing filteredGroup forces grpGroupTypeList_CheckedChanged to rebuild the available
        // list even though the category radio button has not changed.
        this.filteredGroup = null;
        grpGroupTypeList_CheckedChanged(this, new EventArgs());
        label2.Text = lvwSelectedSymbolsInGroup.Items.Count.ToString();
    }

    /// <summary>
    /// Shared by all five radio buttons. A switch raises CheckedChanged for the button turned off
    /// as well as the one turned on, and the filteredGroup comparison makes the repeat call do
    /// nothing. On a real change, it lists every available symbol whose category equals the
    /// selected one and checks those already in the group under that category.
    /// </summary>
    void grpGroupTypeList_CheckedChanged(object sender, EventArgs e)
    {
        // Reset on every exit path, the early return included, so the limit check resumes
        // afterwards.
        this.refreshingList = true;

        string newGroup = GetSelectedGroupName();
        if (newGroup != this.filteredGroup)
        {
            this.filteredGroup = newGroup;
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574369), new object[] { });
            try
            {
                string selectedGroupName = this.filteredGroup;
                // With no radio button checked there is no category to filter by, so the lists are
                // left as they are.
                if (string.IsNullOrEmpty(selectedGroupName))
                {
                    MessageBox.Show(StringTable.LookupString(130574785));
                    this.refreshingList = false;
                    return;
                }

                this.lvwAvailableSymbols.Items.Clear();
                this.lvwSelectedSymbols.Items.Clear();

                List<ListViewItem> items = new List<ListViewItem>();
                foreach (string symbol in this.availableSymbolList.Keys)
                {
                    if (!this.availableSymbolList.ContainsKey(symbol))
                    {
                        Logger.WriteMessage(LogLevel.Error,
                            StringTable.LookupString(130574842) + symbol, new object[] { });
                    }

                    string group = this.availableSymbolList[symbol];
                    // The category match is exact string equality: a symbol appears only while the
                    // radio button returning its exact category string is checked.
                    if (group == selectedGroupName)
                    {
                        items.Add(new ListViewItem(symbol));
                    }
                }

                this.lvwAvailableSymbols.Items.AddRange(items.ToArray());
                // Re-checks the group entries of this category; refreshingList keeps
                // lvwAvailableSymbols_ItemCheck from applying the limit to them.
                foreach (ListViewItem item in this.lvwSelectedSymbolsInGroup.Items)
                {
                    ListViewItem existing = FindItem(this.lvwAvailableSymbols, item.Text);
                    if (existing != null)
                    {
                        if (null != item.Group &&
                                  item.Group.Name == selectedGroupName)
                        {
                            existing.Checked = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the rebuild is logged rather than raised out of the event.
                Logger.LogException(ex);
            }

            label6.Text = lvwSelectedSymbols.Items.Count.ToString();
        }

        this.refreshingList = false;
    }

    /// <summary>
    /// Maps the checked radio button to its category key, or returns null when none is checked. The
    /// tests run in order, and a later match overwrites an earlier one.
    /// </summary>
    private string GetSelectedGroupName()
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574748), new object[] { });
        string selectedGroup = null;
        if (rbIndex.Checked)
            selectedGroup = StringTable.LookupString(130640281);
        if (rbSector.Checked)
            selectedGroup = StringTable.LookupString(130629295);
        if (rbStock.Checked)
            selectedGroup = StringTable.LookupString(130640301);
        if (rbFuture.Checked)
            selectedGroup = StringTable.LookupString(130550392);
        if (rbCommodity.Checked)
            selectedGroup = StringTable.LookupString(130550780);
        return selectedGroup;
    }

    /// <summary>
    /// Uses the same order as GetSelectedGroupName and returns the ListViewGroup whose Name equals
    /// that key, or null.
    /// </summary>
    private ListViewGroup GetSelectedGroup()
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574774), new object[] { });
        ListViewGroup selectedGroup = null;

        if (rbIndex.Checked)
            selectedGroup = grpIndex;
        if (rbSector.Checked)
            selectedGroup = grpSector;
        if (rbStock.Checked)
            selectedGroup = grpStock;
        if (rbFuture.Checked)
            selectedGroup = grpFuture;
        if (rbCommodity.Checked)
            selectedGroup = grpCommodity;

        return selectedGroup;
    }

    /// <summary>
    /// Returns the first item whose text matches exactly (isPrefixSearch is false and subitems are
    /// ignored), or null. The empty-list test returns null before FindItemWithText is called with
    /// start index 0 on a list with no items.
    /// </summary>
    private ListViewItem FindItem(ListView listView,
                        String text)
    {
        ListViewItem itemFound = null;
        if (listView.Items.Count > 0)
        {
            itemFound = listView.FindItemWithText(text, false, 0, false);
        }

        return itemFound;
    }

    /// <summary>
    /// Saves, then sets DialogResult, which closes the form when it is shown modally.
    /// </summary>
    void btnOK_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574679), new object[] { });
        UpdateSymbolList();
        this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Closes without saving the checked symbols. Groups added or deleted, and anything saved by
    /// Apply, are already in SymbolStore.
    /// </summary>
    void btnCancel_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574659), new object[] { });
        this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Saves and leaves the form open.
    /// </summary>
    void btnApply_Click(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130574713), new object[] { });
        UpdateSymbolList();
    }

    void FrmMarketGuide_Load(object sender, EventArgs e)
    {
    }

    void label2_Click(object sender, EventArgs e)
    {
    }

    #endregion

    #region Designer

    /// <summary>
    /// When disposing is true, disposes the designer container along with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. rbIndex starts checked, so the index category is the first one shown, and
    /// only lvwAvailableSymbols has check boxes.
    /// </summary>
    private void InitializeComponent()
    {
        this.lvwAvailableSymbols = new System.Windows.Forms.ListView();
        this.colAvailableSymbols = new System.Windows.Forms.ColumnHeader();
        this.lvwSelectedSymbols = new System.Windows.Forms.ListView();
        this.colSelectedSymbols = new System.Windows.Forms.ColumnHeader();
        this.btnRestore = new System.Windows.Forms.Button();
        this.btnRemoveAll = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.btnDeleteGroup = new System.Windows.Forms.Button();
        this.btnAddGroup = new System.Windows.Forms.Button();
        this.lstGroups = new System.Windows.Forms.ComboBox();
        this.lvwSelectedSymbolsInGroup = new System.Windows.Forms.ListView();
        this.colSymbolsInGroup = new System.Windows.Forms.ColumnHeader();
        this.grpGroupTypeList = new System.Windows.Forms.GroupBox();
        this.rbSector = new System.Windows.Forms.RadioButton();
        this.rbIndex = new System.Windows.Forms.RadioButton();
        this.rbStock = new System.Windows.Forms.RadioButton();
        this.rbCommodity = new System.Windows.Forms.RadioButton();
        this.rbFuture = new System.Windows.Forms.RadioButton();
        this.label2 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.label6 = new System.Windows.Forms.Label();
        this.btnOK = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnApply = new System.Windows.Forms.Button();
        this.label4 = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.grpGroupTypeList.SuspendLayout();
        this.SuspendLayout();
        // 
        // lvwAvailableSymbols
        // 
        this.lvwAvailableSymbols.CheckBoxes = true;
        this.lvwAvailableSymbols.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colAvailableSymbols});
        this.lvwAvailableSymbols.Location = new System.Drawing.Point(3, 56);
        this.lvwAvailableSymbols.Name = StringTable.LookupString(130574612);
        this.lvwAvailableSymbols.Size = new System.Drawing.Size(169, 192);
        this.lvwAvailableSymbols.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.lvwAvailableSymbols.TabIndex = 0;
        this.lvwAvailableSymbols.UseCompatibleStateImageBehavior = false;
        this.lvwAvailableSymbols.View = System.Windows.Forms.View.Details;
        // 
        // colAvailableSymbols
        // 
        this.colAvailableSymbols.Text = StringTable.LookupString(130629304);
        this.colAvailableSymbols.Width = 150;
        // 
        // lvwSelectedSymbols
        // 
        this.lvwSelectedSymbols.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colSelectedSymbols});
        this.lvwSelectedSymbols.Location = new System.Drawing.Point(174, 56);
        this.lvwSelectedSymbols.Name = StringTable.LookupString(130574607);
        this.lvwSelectedSymbols.Size = new System.Drawing.Size(137, 192);
        this.lvwSelectedSymbols.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.lvwSelectedSymbols.TabIndex = 0;
        this.lvwSelectedSymbols.UseCompatibleStateImageBehavior = false;
        this.lvwSelectedSymbols.View = System.Windows.Forms.View.Details;
        this.lvwSelectedSymbols.SelectedIndexChanged += new System.EventHandler(this.lvwSelectedSymbols_SelectedIndexChanged);
        // 
        // colSelectedSymbols
        // 
        this.colSelectedSymbols.Text = StringTable.LookupString(130629304);
        this.colSelectedSymbols.Width = 150;
        // 
        // btnRestore
        // 
        this.btnRestore.Location = new System.Drawing.Point(322, 207);
        this.btnRestore.Name = StringTable.LookupString(130574631);
        this.btnRestore.Size = new System.Drawing.Size(73, 23);
        this.btnRestore.TabIndex = 3;
        this.btnRestore.Text = StringTable.LookupString(130575066);
        this.btnRestore.UseVisualStyleBackColor = true;
        this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
        // 
        // btnRemoveAll
        // 
        this.btnRemoveAll.Location = new System.Drawing.Point(322, 370);
        this.btnRemoveAll.Name = StringTable.LookupString(130575095);
        this.btnRemoveAll.Size = new System.Drawing.Size(73, 23);
        this.btnRemoveAll.TabIndex = 4;
        this.btnRemoveAll.Text = StringTable.LookupString(130575066);
        this.btnRemoveAll.UseVisualStyleBackColor = true;
        this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(317, 40);
        this.label1.Name = StringTable.LookupString(130615198);
        this.label1.Size = new System.Drawing.Size(72, 13);
        this.label1.TabIndex = 12;
        this.label1.Text = StringTable.LookupString(130575073);
        // 
        // btnDeleteGroup
        // 
        this.btnDeleteGroup.Location = new System.Drawing.Point(315, 103);
        this.btnDeleteGroup.Name = StringTable.LookupString(130574994);
        this.btnDeleteGroup.Size = new System.Drawing.Size(88, 23);
        this.btnDeleteGroup.TabIndex = 11;
        this.btnDeleteGroup.Text = StringTable.LookupString(130575029);
        this.btnDeleteGroup.UseVisualStyleBackColor = true;
        this.btnDeleteGroup.Click += new System.EventHandler(this.btnDeleteGroup_Click);
        // 
        // btnAddGroup
        // 
        this.btnAddGroup.Location = new System.Drawing.Point(315, 81);
        this.btnAddGroup.Name = StringTable.LookupString(130575014);
        this.btnAddGroup.Size = new System.Drawing.Size(88, 23);
        this.btnAddGroup.TabIndex = 10;
        this.btnAddGroup.Text = StringTable.LookupString(130574940);
        this.btnAddGroup.UseVisualStyleBackColor = true;
        this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
        // 
        // lstGroups
        // 
        this.lstGroups.FormattingEnabled = true;
        this.lstGroups.Location = new System.Drawing.Point(316, 58);
        this.lstGroups.Name = StringTable.LookupString(130574924);
        this.lstGroups.Size = new System.Drawing.Size(87, 21);
        this.lstGroups.TabIndex = 9;
        // 
        // lvwSelectedSymbolsInGroup
        // 
        this.lvwSelectedSymbolsInGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colSymbolsInGroup});
        this.lvwSelectedSymbolsInGroup.Location = new System.Drawing.Point(3, 251);
        this.lvwSelectedSymbolsInGroup.Name = StringTable.LookupString(130574945);
        this.lvwSelectedSymbolsInGroup.Size = new System.Drawing.Size(308, 156);
        this.lvwSelectedSymbolsInGroup.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.lvwSelectedSymbolsInGroup.TabIndex = 13;
        this.lvwSelectedSymbolsInGroup.UseCompatibleStateImageBehavior = false;
        this.lvwSelectedSymbolsInGroup.View = System.Windows.Forms.View.List;
        // 
        // colSymbolsInGroup
        // 
        this.colSymbolsInGroup.Text = StringTable.LookupString(130629304);
        this.colSymbolsInGroup.Width = 150;
        // 
        // grpGroupTypeList
        // 
        this.grpGroupTypeList.BackColor = System.Drawing.SystemColors.ActiveCaption;
        this.grpGroupTypeList.Controls.Add(this.rbSector);
        this.grpGroupTypeList.Controls.Add(this.rbIndex);
        this.grpGroupTypeList.Controls.Add(this.rbStock);
        this.grpGroupTypeList.Controls.Add(this.rbCommodity);
        this.grpGroupTypeList.Controls.Add(this.rbFuture);
        this.grpGroupTypeList.Location = new System.Drawing.Point(4, 4);
        this.grpGroupTypeList.Name = StringTable.LookupString(130615294);
        this.grpGroupTypeList.Size = new System.Drawing.Size(399, 49);
        this.grpGroupTypeList.TabIndex = 14;
        this.grpGroupTypeList.TabStop = false;
        // 
        // rbSector
        // 
        this.rbSector.AutoSize = true;
        this.rbSector.Location = new System.Drawing.Point(114, 8);
        this.rbSector.Name = StringTable.LookupString(130575326);
        this.rbSector.Size = new System.Drawing.Size(54, 17);
        this.rbSector.TabIndex = 4;
        this.rbSector.TabStop = true;
        this.rbSector.Text = StringTable.LookupString(130621552);
        this.rbSector.UseVisualStyleBackColor = true;
        this.rbSector.CheckedChanged += new System.EventHandler(this.grpGroupTypeList_CheckedChanged);
        // 
        // rbIndex
        // 
        this.rbIndex.AutoSize = true;
        this.rbIndex.Checked = true;
        this.rbIndex.Location = new System.Drawing.Point(7, 8);
        this.rbIndex.Name = StringTable.LookupString(130575448);
        this.rbIndex.Size = new System.Drawing.Size(100, 17);
        this.rbIndex.TabIndex = 3;
        this.rbIndex.TabStop = true;
        this.rbIndex.Text = StringTable.LookupString(130575433);
        this.rbIndex.UseVisualStyleBackColor = true;
        this.rbIndex.CheckedChanged += new System.EventHandler(this.grpGroupTypeList_CheckedChanged);
        // 
        // rbStock
        // 
        this.rbStock.AutoSize = true;
        this.rbStock.Location = new System.Drawing.Point(215, 8);
        this.rbStock.Name = StringTable.LookupString(130575233);
        this.rbStock.Size = new System.Drawing.Size(67, 17);
        this.rbStock.TabIndex = 2;
        this.rbStock.TabStop = true;
        this.rbStock.Text = StringTable.LookupString(130621457);
        this.rbStock.UseVisualStyleBackColor = true;
        this.rbStock.CheckedChanged += new System.EventHandler(this.grpGroupTypeList_CheckedChanged);
        // 
        // rbCommodity
        // 
        this.rbCommodity.AutoSize = true;
        this.rbCommodity.Location = new System.Drawing.Point(114, 25);
        this.rbCommodity.Name = StringTable.LookupString(130575175);
        this.rbCommodity.Size = new System.Drawing.Size(97, 17);
        this.rbCommodity.TabIndex = 1;
        this.rbCommodity.TabStop = true;
        this.rbCommodity.Text = StringTable.LookupString(130621499);
        this.rbCommodity.UseVisualStyleBackColor = true;
        this.rbCommodity.CheckedChanged += new System.EventHandler(this.grpGroupTypeList_CheckedChanged);
        // 
        // rbFuture
        // 
        this.rbFuture.AutoSize = true;
        this.rbFuture.Location = new System.Drawing.Point(7, 25);
        this.rbFuture.Name = StringTable.LookupString(130575230);
        this.rbFuture.Size = new System.Drawing.Size(76, 17);
        this.rbFuture.TabIndex = 0;
        this.rbFuture.TabStop = true;
        this.rbFuture.Text = StringTable.LookupString(130621848);
        this.rbFuture.UseVisualStyleBackColor = true;
        this.rbFuture.CheckedChanged += new System.EventHandler(this.grpGroupTypeList_CheckedChanged);
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label2.ForeColor = System.Drawing.Color.Red;
        this.label2.Location = new System.Drawing.Point(321, 328);
        this.label2.Name = StringTable.LookupString(130575125);
        this.label2.Size = new System.Drawing.Size(21, 13);
        this.label2.TabIndex = 15;
        this.label2.Text = StringTable.LookupString(130575457);
        this.label2.Click += new System.EventHandler(this.label2_Click);
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(315, 343);
        this.label3.Name = StringTable.LookupString(130615258);
        this.label3.Size = new System.Drawing.Size(91, 13);
        this.label3.TabIndex = 15;
        this.label3.Text = StringTable.LookupString(130575137);
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(314, 182);
        this.label5.Name = StringTable.LookupString(130640515);
        this.label5.Size = new System.Drawing.Size(91, 13);
        this.label5.TabIndex = 17;
        this.label5.Text = StringTable.LookupString(130575137);
        // 
        // label6
        // 
        this.label6.AutoSize = true;
        this.label6.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label6.ForeColor = System.Drawing.Color.Blue;
        this.label6.Location = new System.Drawing.Point(341, 166);
        this.label6.Name = StringTable.LookupString(130575582);
        this.label6.Size = new System.Drawing.Size(21, 13);
        this.label6.TabIndex = 16;
        this.label6.Text = StringTable.LookupString(130575457);
        // 
        // btnOK
        // 
        this.btnOK.Location = new System.Drawing.Point(53, 410);
        this.btnOK.Name = StringTable.LookupString(130575604);
        this.btnOK.Size = new System.Drawing.Size(75, 23);
        this.btnOK.TabIndex = 18;
        this.btnOK.Text = StringTable.LookupString(130575610);
        this.btnOK.UseVisualStyleBackColor = true;
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(143, 410);
        this.btnCancel.Name = StringTable.LookupString(130619462);
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 19;
        this.btnCancel.Text = StringTable.LookupString(130619510);
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnApply
        // 
        this.btnApply.Location = new System.Drawing.Point(237, 410);
        this.btnApply.Name = StringTable.LookupString(130669186);
        this.btnApply.Size = new System.Drawing.Size(75, 23);
        this.btnApply.TabIndex = 19;
        this.btnApply.Text = StringTable.LookupString(130669235);
        this.btnApply.UseVisualStyleBackColor = true;
        this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label4.ForeColor = System.Drawing.Color.Red;
        this.label4.Location = new System.Drawing.Point(375, 328);
        this.label4.Name = StringTable.LookupString(130575599);
        this.label4.Size = new System.Drawing.Size(21, 13);
        this.label4.TabIndex = 20;
        this.label4.Text = StringTable.LookupString(130575457);
        // 
        // label7
        // 
        this.label7.AutoSize = true;
        this.label7.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label7.ForeColor = System.Drawing.Color.Red;
        this.label7.Location = new System.Drawing.Point(352, 328);
        this.label7.Name = StringTable.LookupString(130622425);
        this.label7.Size = new System.Drawing.Size(13, 13);
        this.label7.TabIndex = 21;
        this.label7.Text = StringTable.LookupString(130615946);
        this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // SymbolPickerForm2
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(407, 435);
        this.Controls.Add(this.label7);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.btnApply);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.label6);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.grpGroupTypeList);
        this.Controls.Add(this.lvwSelectedSymbolsInGroup);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.btnDeleteGroup);
        this.Controls.Add(this.btnAddGroup);
        this.Controls.Add(this.lstGroups);
        this.Controls.Add(this.btnRemoveAll);
        this.Controls.Add(this.btnRestore);
        this.Controls.Add(this.lvwSelectedSymbols);
        this.Controls.Add(this.lvwAvailableSymbols);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = StringTable.LookupString(130575464);
        this.Text = StringTable.LookupString(130666307);
        this.Load += new System.EventHandler(this.FrmMarketGuide_Load);
        this.grpGroupTypeList.ResumeLayout(false);
        this.grpGroupTypeList.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}

/// <summary>
/// Holds a scale, an offset and a start time; both floats start at zero.
/// </summary>
internal sealed class SampleState
{
    internal float Scale = 0;
    internal float Offset = 0;
    /// <summary>
    /// Defaults to 30 minutes before the instance is created, because the field initializer reads
    /// DateTime.Now.
    /// </summary>
    internal DateTime Started = DateTime.Now.AddMinutes(-30);
}
