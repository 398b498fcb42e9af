/*
 * A modal dialog that collects a day count and a list of ticker codes with their groups, then
 * queues one backfill request per grid row. On construction it fills the grid from the main form's
 * ticker list. It also fills the combo box with a blank entry, one fixed entry, and a prefixed
 * entry for each symbol list of each provider flag that is set and enabled. Picking a combo entry
 * replaces the grid rows from the main form's watchlist, from SymbolStore by prefix, or from
 * NameStore by name. OK validates the day count, maps each shown group back to its stored name and
 * sends the requests through EventRouter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

/// <summary>
/// Every grid fill path shows groups under a display name, and OnOkClick maps them back before
/// building keys, so the two mappings must be changed together.
/// </summary>
public sealed class AddTickerForm : Form {
    private IContainer components;
    private Panel topPanel;
    private Panel gridPanel;
    private TextBox daysTextBox;
    private ComboBox listComboBox;
    private Label listLabel;
    private Label daysLabel;
    private Button cancelButton;
    private Button okButton;
    /// <summary>
    /// Column 0 holds the ticker code and column 1 the group; LoadData creates them in that order,
    /// and every fill path and OnOkClick index the cells by position.
    /// </summary>
    private DataGridView tickerGrid;
    private Label infoLabel;


    public AddTickerForm() {
        this.InitializeComponent();
        this.LoadData();
    }

    /// <summary>
    /// The day count is written after LoadData, so it replaces the default text that
    /// InitializeComponent put in the box.
    /// </summary>
    public AddTickerForm(int days) {
        this.InitializeComponent();
        this.LoadData();
        this.daysTextBox.Text = days.ToString();
    }

    private void LoadData() {
        AccountProvider.GetStringSettingA();
        // Asks the main form for its ticker list; a null result leaves the grid with its two
        // columns but no rows.
        List<ItemKey> tickers = (List<ItemKey>)EventRouter.CallMainForm(EventKind.GetTickerList, -1, this, true);
        // Each column's name and header text come from the same looked-up string.
        this.tickerGrid.Columns.Add(StringTable.LookupString(130629304), StringTable.LookupString(130629304));
        this.tickerGrid.Columns.Add(StringTable.LookupString(130615770), StringTable.LookupString(130615770));
        this.tickerGrid.Columns[0].Width = 110;
        this.tickerGrid.Columns[1].Width = 110;
        if (tickers != null) {
            DataGridViewRow row;
            string group;
            foreach (ItemKey ticker in tickers) {
                row = new DataGridViewRow();
                group = ticker.GetGroup();
                // The group comparison ignores case; a matching group is shown under a different
                // display name, which OnOkClick turns back into the stored name.
                if (string.Compare(group, StringTable.LookupString(130620576), true) == 0) {
                    group = StringTable.LookupString(130550392);
                }
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = ticker.GetCode();
                row.Cells[1].Value = group;
                this.tickerGrid.Rows.Add(row);
            }
        }
        NameStore.ListSections();
        // Index 0 is the blank entry, which OnListSelectionChanged ignores, so the grid keeps the
        // main form's tickers until the user picks a real list.
        this.listComboBox.Items.Add(string.Empty);
        // This fixed entry is matched in OnListSelectionChanged and loads the main form's
        // watchlist rather than a stored list.
        this.listComboBox.Items.Add(StringTable.LookupString(130550370));
        // Symbol lists are offered only when the main form returns a QuoteSettings; any other
        // result leaves just the blank and fixed entries.
        object info = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
        QuoteSettings settings = info as QuoteSettings;
        List<string> names;
        if (settings != null) {
            // Provider flags are tested as bits, so several kinds can be on at once and each one
            // adds its own block of prefixed entries; the prefix is how the selection handler
            // later knows which InstrumentType to read.
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.MCXDirect) == EntryKind.MCXDirect) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.COMMODITY);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550288) + name);
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.FnODirect) == EntryKind.FnODirect) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.FNO);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550277) + name);
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.NCDEX);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550286) + name);
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.CurrencyDer) == EntryKind.CurrencyDer) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.CD);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550333) + name);
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.Equity) == EntryKind.Equity) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.EQUITY);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550310) + name);
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.Forex) == EntryKind.Forex) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.FX);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550312) + name);
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.Yahoo) == EntryKind.Yahoo) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.WO);
                foreach (string name in names) {
                    this.listComboBox.Items.Add(StringTable.LookupString(130550738) + name);
                }
            }
            // Unlike the earlier kinds, the two combo kinds check for a null name list before
            // adding entries.
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.Combo) == EntryKind.Combo) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.Combo);
                if (names != null) {
                    foreach (string name in names) {
                        this.listComboBox.Items.Add(StringTable.LookupString(130550724) + name);
                    }
                }
            }
            if (settings.GetEnabled() && (settings.GetProvider() & EntryKind.ComboType2) == EntryKind.ComboType2) {
                names = SymbolStore.ReadSymbolNames(InstrumentType.ComboType2);
                if (names != null) {
                    foreach (string name in names) {
                        this.listComboBox.Items.Add(StringTable.LookupString(130550729) + name);
                    }
                }
            }
        }
        // The handler is attached only after index 0 is selected, so setting the first selection
        // here does not reload the grid.
        this.listComboBox.SelectedIndex = 0;
        this.listComboBox.SelectedIndexChanged += new EventHandler(this.OnListSelectionChanged);
    }

    /// <summary>
    /// Rebuilds the grid from the selected combo entry. Entries are routed in order: the fixed
    /// watchlist entry, then each known prefix, and anything else is treated as a NameStore list
    /// name.
    /// </summary>
    private void OnListSelectionChanged(object sender, EventArgs e) {
        object selected = this.listComboBox.SelectedItem;
        if (selected == null) {
            return;
        }
        string listName = selected.ToString();
        // The blank entry at index 0 lands here and leaves the grid unchanged.
        if (string.IsNullOrEmpty(listName)) {
            return;
        }
        if (string.Compare(listName, StringTable.LookupString(130550370), true) == 0) {
            List<ItemKey> watchlist = EventRouter.CallMainForm(EventKind.GetWatchlist, -1, this, null) as List<ItemKey>;
            // An empty or missing watchlist returns before Rows.Clear, so the grid keeps its
            // previous rows; the prefix branches below clear first and can leave the grid empty.
            if (watchlist == null || watchlist.Count == 0) {
                return;
            }
            this.tickerGrid.Rows.Clear();
            foreach (ItemKey item in watchlist) {
                DataGridViewRow row = new DataGridViewRow();
                string group = item.GetGroup();
                string code = item.GetCode();
                // Items in this group are split into two display groups by whether the code ends
                // with a looked-up suffix.
                if (string.Compare(group, StringTable.LookupString(130629612), true) == 0) {
                    if (code.EndsWith(StringTable.LookupString(130642990))) {
                        group = StringTable.LookupString(130640281);
                    } else {
                        group = StringTable.LookupString(130621552);
                    }
                }
                // Each of these remaps is applied after the split above, so a group already
                // renamed there can still match a later comparison.
                if (string.Compare(group, StringTable.LookupString(130620576), true) == 0) {
                    group = StringTable.LookupString(130550392);
                }
                if (string.Compare(group, StringTable.LookupString(130621495), true) == 0) {
                    group = StringTable.LookupString(130550780);
                }
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = item.GetCode();
                row.Cells[1].Value = group;
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }

        List<string> symbols;
        if (listName.StartsWith(StringTable.LookupString(130550288))) {
            // Drops the first four characters, the prefix that LoadData prepended, leaving the
            // list name that SymbolStore.ReadSymbols expects.
            listName = listName.Substring(4);
            symbols = SymbolStore.ReadSymbols(InstrumentType.COMMODITY, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                // Rows from a prefixed symbol list all get one fixed group for that instrument
                // type, since these lists hold codes only.
                row.Cells[1].Value = StringTable.LookupString(130550392);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        if (listName.StartsWith(StringTable.LookupString(130550286))) {
            // This prefix is stripped as six characters rather than four.
            listName = listName.Substring(6);
            symbols = SymbolStore.ReadSymbols(InstrumentType.NCDEX, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                row.Cells[1].Value = StringTable.LookupString(130550780);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        if (listName.StartsWith(StringTable.LookupString(130550333))) {
            listName = listName.Substring(4);
            symbols = SymbolStore.ReadSymbols(InstrumentType.CD, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                row.Cells[1].Value = StringTable.LookupString(130619053);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        if (listName.StartsWith(StringTable.LookupString(130550310))) {
            listName = listName.Substring(3);
            symbols = SymbolStore.ReadSymbols(InstrumentType.EQUITY, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                row.Cells[1].Value = StringTable.LookupString(130621552);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        if (listName.StartsWith(StringTable.LookupString(130550312))) {
            listName = listName.Substring(3);
            symbols = SymbolStore.ReadSymbols(InstrumentType.FX, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                row.Cells[1].Value = StringTable.LookupString(130629315);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        if (listName.StartsWith(StringTable.LookupString(130550738))) {
            listName = listName.Substring(3);
            symbols = SymbolStore.ReadSymbols(InstrumentType.WO, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                row.Cells[1].Value = StringTable.LookupString(130640281);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        if (listName.StartsWith(StringTable.LookupString(130550277))) {
            listName = listName.Substring(4);
            symbols = SymbolStore.ReadSymbols(InstrumentType.FNO, listName);
            this.tickerGrid.Rows.Clear();
            if (symbols == null || symbols.Count == 0) {
                return;
            }
            foreach (string symbol in symbols) {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(this.tickerGrid);
                row.Cells[0].Value = symbol;
                row.Cells[1].Value = StringTable.LookupString(130640281);
                this.tickerGrid.Rows.Add(row);
            }
            return;
        }
        // Both combo kinds store entries as "group,code" strings rather than bare codes, so they
        // share one parsing loop after picking the instrument type.
        if (listName.StartsWith(StringTable.LookupString(130550724)) || listName.StartsWith(StringTable.LookupString(130550729))) {
            List<string> pairs = null;
            if (listName.StartsWith(StringTable.LookupString(130550724))) {
                listName = listName.Substring(4);
                pairs = SymbolStore.ReadSymbols(InstrumentType.Combo, listName);
            } else if (listName.StartsWith(StringTable.LookupString(130550729))) {
                // The second combo prefix is also stripped as six characters.
                listName = listName.Substring(6);
                pairs = SymbolStore.ReadSymbols(InstrumentType.ComboType2, listName);
            }
            this.tickerGrid.Rows.Clear();
            if (pairs == null || pairs.Count == 0) {
                return;
            }
            foreach (string pair in pairs) {
                DataGridViewRow row = new DataGridViewRow();
                // Empty pieces are removed, so an entry such as "x,,y" still gives two parts; an
                // entry with any other part count adds no row.
                string[] parts = pair.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts != null && parts.Length == 2) {
                    // The group part goes through DataFeedHelper.ToCanonicalName and the code is
                    // uppercased before the same display remaps used elsewhere are applied.
                    string group = DataFeedHelper.ToCanonicalName(parts[0]);
                    string code = parts[1].ToUpper();
                    if (string.Compare(group, StringTable.LookupString(130629612), true) == 0) {
                        if (code.EndsWith(StringTable.LookupString(130642990))) {
                            group = StringTable.LookupString(130640281);
                        } else {
                            group = StringTable.LookupString(130621552);
                        }
                    }
                    if (string.Compare(group, StringTable.LookupString(130620576), true) == 0) {
                        group = StringTable.LookupString(130550392);
                    }
                    if (string.Compare(group, StringTable.LookupString(130621495), true) == 0) {
                        group = StringTable.LookupString(130550780);
                    }
                    row.CreateCells(this.tickerGrid);
                    row.Cells[0].Value = code;
                    row.Cells[1].Value = group;
                    this.tickerGrid.Rows.Add(row);
                }
            }
            return;
        }

        // Any entry without a known prefix is read as a stored list name; the grid is cleared even
        // when the list turns out empty or missing.
        List<ItemKey> entries = NameStore.LoadEntries(listName);
        this.tickerGrid.Rows.Clear();
        if (entries == null || entries.Count == 0) {
            return;
        }
        foreach (ItemKey entry in entries) {
            DataGridViewRow row = new DataGridViewRow();
            string group = entry.GetGroup();
            if (string.Compare(group, StringTable.LookupString(130629612), true) == 0) {
                if (entry.GetCode().EndsWith(StringTable.LookupString(130642990))) {
                    group = StringTable.LookupString(130640281);
                } else {
                    group = StringTable.LookupString(130621552);
                }
            }
            if (string.Compare(group, StringTable.LookupString(130620576), true) == 0) {
                group = StringTable.LookupString(130550392);
            }
            if (string.Compare(group, StringTable.LookupString(130621495), true) == 0) {
                group = StringTable.LookupString(130550780);
            }
            row.CreateCells(this.tickerGrid);
            row.Cells[0].Value = entry.GetCode();
            row.Cells[1].Value = group;
            this.tickerGrid.Rows.Add(row);
        }
    }

    /// <summary>
    /// Only sets the result; the button's DialogResult property, set in InitializeComponent,
    /// already closes a modal dialog.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e) {
        this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Sends one backfill request per complete grid row and then closes the dialog. Invalid day
    /// input shows a message and keeps the dialog open with nothing sent.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e) {
        if (string.IsNullOrEmpty(this.daysTextBox.Text)) {
            MessageBox.Show(StringTable.LookupString(130666014));
            return;
        }
        string text = this.daysTextBox.Text.Trim();
        Int32 days = -1;
        // Non-numeric text, zero and negative values are all rejected; for example " 7 " trims to
        // "7" and passes, while "0" or "abc" show the message.
        if (!int.TryParse(text, out days) || days <= 0) {
            MessageBox.Show(StringTable.LookupString(130666047));
            return;
        }
        QuoteSettings settings = null;
        object info;
        // Later steps read the provider flags, so settings must be non-null. No request is made
        // when the query does not return a QuoteSettings.
        info = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
        settings = info as QuoteSettings;
        if (settings == null) {
            return;
        }
        // When the Trial bit is set the count is capped after a notice; for example 10 days
        // becomes 5, while 3 stays 3.
        if ((settings.GetProvider() & EntryKind.Trial) == EntryKind.Trial && days > 5) {
            MessageBox.Show(StringTable.LookupString(130666445), StringTable.LookupString(130644106));
            days = 5;
        }
        string code, group;
        ItemKey key;
        object[] args;
        // The grid's blank new-row line has null cell values and is skipped by the null checks
        // below.
        foreach (DataGridViewRow row in this.tickerGrid.Rows) {
            if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null) {
                // Both values are trimmed and uppercased, so a row of only spaces counts as empty
                // and sends no request.
                code = row.Cells[0].Value.ToString().Trim().ToUpper();
                group = row.Cells[1].Value.ToString().Trim().ToUpper();
                if (code.Length != 0 && group.Length != 0) {
                    // These remaps turn display group names back into stored names; two display
                    // names map to the same stored group.
                    if (string.Compare(group, StringTable.LookupString(130550392), true) == 0) {
                        group = StringTable.LookupString(130620576);
                    }
                    if (string.Compare(group, StringTable.LookupString(130621552), true) == 0) {
                        group = StringTable.LookupString(130629612);
                    }
                    if (string.Compare(group, StringTable.LookupString(130550753), true) == 0) {
                        group = StringTable.LookupString(130629612);
                    }
                    if (string.Compare(group, StringTable.LookupString(130550780), true) == 0) {
                        group = StringTable.LookupString(130621495);
                    }
                    if (string.Compare(group, StringTable.LookupString(130629315), true) == 0) {
                        group = StringTable.LookupString(130640259);
                    }
                    // The code fills both of the first two ItemKey arguments.
                    key = new ItemKey(code, code, group);
                    args = new object[3];
                    args[0] = key;
                    // The second argument is passed as an unsigned int, so its type matters to
                    // whatever unpacks args.
                    args[1] = 60u;
                    args[2] = null;
                    // Requests go out through BeginCallMainForm with null callback and state, one
                    // per row, so the dialog closes without waiting for any of them.
                    EventRouter.BeginCallMainForm(null, null, EventKind.Backfill_Int, days, this, args);
                }
            }
        }
        this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Releases the components container when disposing from code, then lets the base form release
    /// its controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls with layout suspended and the grid inside BeginInit and EndInit so
    /// property changes do not trigger layout passes midway. The top panel docks at the top and the
    /// grid panel fills the space below it. The Cancel button has DialogResult.Cancel, so it closes
    /// a modal dialog on click. The OK button sets no DialogResult, so the dialog stays open until
    /// OnOkClick sets one. The grid's EditOnEnter mode starts editing a cell as soon as it is
    /// entered, so codes and groups can be typed directly.
    /// </summary>
    private void InitializeComponent() {

        this.topPanel = new Panel();
        this.infoLabel = new Label();
        this.daysTextBox = new TextBox();
        this.listComboBox = new ComboBox();
        this.listLabel = new Label();
        this.daysLabel = new Label();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.gridPanel = new Panel();
        this.tickerGrid = new DataGridView();
        this.topPanel.SuspendLayout();
        this.gridPanel.SuspendLayout();
        ((ISupportInitialize)(this.tickerGrid)).BeginInit();
        this.SuspendLayout();

        this.topPanel.Controls.Add(this.infoLabel);
        this.topPanel.Controls.Add(this.daysTextBox);
        this.topPanel.Controls.Add(this.listComboBox);
        this.topPanel.Controls.Add(this.listLabel);
        this.topPanel.Controls.Add(this.daysLabel);
        this.topPanel.Controls.Add(this.cancelButton);
        this.topPanel.Controls.Add(this.okButton);
        this.topPanel.Dock = DockStyle.Top;
        this.topPanel.Location = new System.Drawing.Point(0, 0);
        this.topPanel.Name = StringTable.LookupString(130625387);
        this.topPanel.Size = new System.Drawing.Size(292, 89);
        this.topPanel.TabIndex = 0;

        this.infoLabel.BackColor = Color.FromArgb(192, 255, 192);
        this.infoLabel.BorderStyle = BorderStyle.Fixed3D;
        this.infoLabel.Location = new Point(8, 54);
        this.infoLabel.Name = StringTable.LookupString(130615198);
        this.infoLabel.Size = new Size(280, 32);
        this.infoLabel.TabIndex = 18;
        this.infoLabel.Text = StringTable.LookupString(130550763);
        this.infoLabel.TextAlign = ContentAlignment.MiddleCenter;

        this.daysTextBox.Location = new System.Drawing.Point(98, 30);
        this.daysTextBox.Name = StringTable.LookupString(130550649);
        this.daysTextBox.Size = new System.Drawing.Size(123, 20);
        this.daysTextBox.TabIndex = 17;
        this.daysTextBox.Text = StringTable.LookupString(130622028);

        this.listComboBox.FormattingEnabled = true;
        this.listComboBox.Location = new System.Drawing.Point(98, 6);
        this.listComboBox.Name = StringTable.LookupString(130550551);
        this.listComboBox.Size = new System.Drawing.Size(123, 21);
        this.listComboBox.TabIndex = 16;

        this.listLabel.AutoSize = true;
        this.listLabel.Location = new System.Drawing.Point(5, 9);
        this.listLabel.Name = StringTable.LookupString(130615258);
        this.listLabel.Size = new System.Drawing.Size(51, 13);
        this.listLabel.TabIndex = 15;
        this.listLabel.Text = StringTable.LookupString(130660073);

        this.daysLabel.AutoSize = true;
        this.daysLabel.Location = new System.Drawing.Point(5, 34);
        this.daysLabel.Name = StringTable.LookupString(130622425);
        this.daysLabel.Size = new System.Drawing.Size(68, 13);
        this.daysLabel.TabIndex = 14;
        this.daysLabel.Text = StringTable.LookupString(130622412);

        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(227, 28);
        this.cancelButton.Name = StringTable.LookupString(130637102);
        this.cancelButton.Size = new System.Drawing.Size(61, 23);
        this.cancelButton.TabIndex = 12;
        this.cancelButton.Text = StringTable.LookupString(130620473);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);

        this.okButton.Location = new System.Drawing.Point(227, 5);
        this.okButton.Name = StringTable.LookupString(130622125);
        this.okButton.Size = new System.Drawing.Size(61, 23);
        this.okButton.TabIndex = 13;
        this.okButton.Text = StringTable.LookupString(130622047);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.OnOkClick);

        this.gridPanel.Controls.Add(this.tickerGrid);
        this.gridPanel.Dock = DockStyle.Fill;
        this.gridPanel.Location = new System.Drawing.Point(0, 89);
        this.gridPanel.Name = StringTable.LookupString(130621804);
        this.gridPanel.Size = new System.Drawing.Size(292, 272);
        this.gridPanel.TabIndex = 1;

        this.tickerGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.tickerGrid.Dock = DockStyle.Fill;
        this.tickerGrid.EditMode = DataGridViewEditMode.EditOnEnter;
        this.tickerGrid.Location = new System.Drawing.Point(0, 0);
        this.tickerGrid.Name = StringTable.LookupString(130550543);
        this.tickerGrid.Size = new System.Drawing.Size(292, 272);
        this.tickerGrid.TabIndex = 12;

        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(292, 361);
        this.Controls.Add(this.gridPanel);
        this.Controls.Add(this.topPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name = StringTable.LookupString(130550587);
        this.Text = StringTable.LookupString(130622047);
        this.topPanel.ResumeLayout(false);
        this.topPanel.PerformLayout();
        this.gridPanel.ResumeLayout(false);
        ((ISupportInitialize)(this.tickerGrid)).EndInit();
        this.ResumeLayout(false);
    }

}
