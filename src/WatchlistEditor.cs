/*
 * Edits named watchlists of item codes. The left pane is a checkbox list of symbols read from a
 * file, the centre pane lists the current watchlist's entries, and the right pane switches,
 * creates, deletes and remaps watchlists. The host drives the editor through HandleFeedCommand:
 * DoWork validates, and OK or Apply saves and may request a backfill. Every edit sets isDirty and
 * sends the host a Modified action. isLoaded keeps the combo's change handler idle while the lists
 * are rebuilt. Watchlists are NameStore sections of code-and-group entries; entries in the default
 * group show as bare codes, and the others show with their group in front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

internal sealed class WatchlistEditor : FormBase
{
	/// <summary>
	/// Receiver of the Modified notifications that the editor sends after each user edit.
	/// </summary>
	private IWatchlistHost host;
	/// <summary>
	/// Set by every edit and by switching watchlists. SaveWatchlist writes only while it is set,
	/// and it makes the combo ask before throwing edits away.
	/// </summary>
	private bool isDirty = false;
	/// <summary>
	/// Kept false while code rebuilds the lists or resets the combo selection, so
	/// WatchlistCombo_SelectedIndexChanged returns at once instead of treating the change as a user
	/// choice.
	/// </summary>
	private bool isLoaded = false;
	/// <summary>
	/// Name of the watchlist now shown. It is used to restore the combo after a cancelled switch
	/// and to ignore reselecting the same list.
	/// </summary>
	private string currentName;
	private System.ComponentModel.IContainer components;
	private Panel bottomPanel;
	private Panel mainPanel;
	private Panel rightPanel;
	private Panel buttonPanel;
	private ComboBox watchlistCombo;
	private Label watchlistLabel;
	private Button mappingButton;
	private Button deleteButton;
	private Button newButton;
	private Panel leftPanel;
	private Panel centerPanel;
	private Button refreshSymbolsButton;
	private Panel symbolListPanel;
	private ListView symbolList;
	private ColumnHeader symbolColumn;
	private Panel searchPanel;
	private Label searchLabel;
	private TextBox searchBox;
	private Panel selectedListPanel;
	private ListView selectedList;
	private ColumnHeader selectedColumn;
	private Panel removePanel;
	private Button removeButton;
	private ComboBox backfillDaysCombo;
	private Label daysLabel;
	private CheckBox backfillCheckBox;
	/// <summary>
	/// ItemCheck is attached only after LoadWatchlists, so checking the stored symbols during the
	/// first load does not count as an edit. isDirty is then cleared again for the same reason.
	/// </summary>
	internal WatchlistEditor(IWatchlistHost host)
	{
	this.host = host;
	InitializeComponent();
	this.symbolList.HeaderStyle = ColumnHeaderStyle.None;
	this.selectedList.HeaderStyle = ColumnHeaderStyle.None;
	this.FillBackfillDays();
	this.LoadWatchlists();
	this.isDirty = false;
	this.symbolList.ItemCheck += new ItemCheckEventHandler(this.SymbolList_ItemCheck);
	this.searchBox.Click += new EventHandler(this.SearchBox_Click);
	}
	/// <summary>
	/// Logs before and after dispatching. Only UIInternal events reach HandleAction; other kinds
	/// return null.
	/// </summary>
	public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
	{
	object result = null;
	Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130565382), new object[]
	{
		kind
	});
	if (kind == EventKind.UIInternal)
	{
		result = this.HandleAction(action, data);
	}
	Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130565845), new object[]
	{
		kind
	});
	return result;
	}
	/// <summary>
	/// OK and Apply behave the same: save, then backfill when it is enabled. CheckOK always
	/// accepts, DoWork runs validation, and any other action returns null.
	/// </summary>
	private object HandleAction(int action, object data)
	{
	object result = null;
	ActionKind kind = (ActionKind)action;
	switch (kind)
	{
	case ActionKind.OK:
	result = this.SaveWatchlist();
	this.RequestBackfill();
	break;
	case ActionKind.CheckOK:
	result = true;
	break;
	case ActionKind.Apply:
	result = this.SaveWatchlist();
	this.RequestBackfill();
	break;
	case ActionKind.DoWork:
	result = this.ValidateWatchlist();
	break;
	}
	return result;
	}
	/// <summary>
	/// Reads the entries back from NameStore, so it sends what SaveWatchlist just stored. Each
	/// entry gets its own asynchronous Backfill_Int call, with the parsed day count as the action
	/// value. For example, three entries with "7" selected give three calls with 7.
	/// </summary>
	private void RequestBackfill()
	{
	if (!this.backfillCheckBox.Checked)
	{
		return;
	}
	string text = NameStore.GetCurrentName();
	List<ItemKey> list = NameStore.LoadEntries(text);
	int num = 0;
	if (this.backfillDaysCombo.SelectedItem == null)
	{
		Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565883), new object[0]);
		return;
	}
	// The combo holds looked-up strings for one account type, so a value that is not an integer is
	// logged and no backfill is sent.
	if (!int.TryParse(this.backfillDaysCombo.SelectedItem.ToString(), out num))
	{
		Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565766), new object[0]);
		return;
	}
	foreach (ItemKey item in list)
	{
		object[] array = new object[3];
		array[0] = item;
		array[1] = 60u;
		array[2] = null;
		EventRouter.BeginCallMainForm(null, null, EventKind.Backfill_Int, num, this, array);
	}
	}
	/// <summary>
	/// Selecting the existing query on click lets the next keystrokes replace it.
	/// </summary>
	private void SearchBox_Click(object sender, EventArgs e)
	{
	if (string.IsNullOrEmpty(this.searchBox.Text))
	{
		return;
	}
	this.searchBox.SelectAll();
	}
	/// <summary>
	/// The offered day counts depend on the account type, compared case-insensitively. One type
	/// gets two fixed entries; the other gets "1" to "15", with "1" selected by default.
	/// </summary>
	private void FillBackfillDays()
	{
	string text = AccountProvider.GetAccountType();
	if (string.Compare(text, StringTable.LookupString(130645506), true) == 0)
	{
		this.backfillDaysCombo.Items.Add(StringTable.LookupString(130622028));
		this.backfillDaysCombo.Items.Add(StringTable.LookupString(130622076));
	}
	if (string.Compare(text, StringTable.LookupString(130565792), true) == 0)
	{
		for (int i = 1; i <= 15; i++)
		{
			this.backfillDaysCombo.Items.Add(i.ToString());
		}
	}
	this.backfillDaysCombo.SelectedIndex = 0;
	}
	/// <summary>
	/// ItemCheck fires before the check state changes, so the handler reads e.NewValue. It looks up
	/// the symbol in the selected list, ignoring case. Checking a symbol that is missing adds it,
	/// and unchecking one that is present removes it. Either way the change marks the editor dirty
	/// and notifies the host. Checking a symbol that is already listed changes nothing.
	/// </summary>
	private void SymbolList_ItemCheck(object sender, ItemCheckEventArgs e)
	{
	string text = this.symbolList.Items[e.Index].Text;
	if (string.IsNullOrEmpty(text))
	{
		return;
	}
	ListViewItem listViewItem = null;
	foreach (ListViewItem listViewItem2 in this.selectedList.Items)
	{
		if (string.Compare(text, listViewItem2.Text, true) == 0)
		{
			listViewItem = listViewItem2;
			break;
		}
	}
	if (e.NewValue == CheckState.Checked)
	{
		if (listViewItem == null)
		{
			listViewItem = new ListViewItem(text);
			this.selectedList.Items.Add(listViewItem);
			listViewItem.EnsureVisible();
			this.isDirty = true;
			this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
		}
	}
	else if (e.NewValue == CheckState.Unchecked && listViewItem != null)
	{
		this.selectedList.Items.Remove(listViewItem);
		this.isDirty = true;
		this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}
	}
	/// <summary>
	/// Chooses the watchlist to show: the stored current name, else the first section. When there
	/// are no sections, it creates a section with a default name and makes it current.
	/// </summary>
	private void LoadWatchlists()
	{
	this.isLoaded = false;
	ExchangeRegistry.GetFeedNames();
	string text = NameStore.GetCurrentName();
	List<string> list = NameStore.ListSections();
	this.watchlistCombo.Items.Clear();
	foreach (string item in list)
	{
		this.watchlistCombo.Items.Add(item);
	}
	if (string.IsNullOrEmpty(text))
	{
		if (list.Count > 0)
		{
			text = list[0];
		}
		else
		{
			text = StringTable.LookupString(130565630);
			NameStore.CreateSection(text);
			this.watchlistCombo.Items.Add(text);
		}
		NameStore.SetCurrentName(text);
		this.currentName = text;
		this.watchlistCombo.SelectedItem = text;
	}
	else
	{
		this.currentName = text;
		this.watchlistCombo.SelectedItem = text;
	}
	this.symbolList.Items.Clear();
	this.selectedList.Items.Clear();
	string text2 = this.GetSymbolFilePath();
	// OpenOrCreate lets a missing symbol file give an empty list instead of an exception.
	FileStream fileStream = new FileStream(text2, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
	StreamReader streamReader = new StreamReader(fileStream);
	string text3 = null;
	while ((text3 = streamReader.ReadLine()) != null)
	{
		// Only the first comma-separated field is kept, in upper case. For example, "abc,1,2"
		// becomes "ABC".
		string[] array = text3.Split(new char[]
		{
			','
		});
		this.symbolList.Items.Add(array[0].ToUpper());
	}
	streamReader.Close();
	fileStream.Close();
	fileStream.Dispose();
	List<ItemKey> list2 = NameStore.LoadEntries(text);
	foreach (ItemKey key in list2)
	{
		// Entries in the default group show as bare codes and check their symbol. Other entries
		// show as group, separator, code and have no symbol to check.
		if (string.Compare(key.GetGroup(), StringTable.LookupString(130629612), true) != 0)
		{
			string text4 = key.GetGroup() + StringTable.LookupString(130615524) + key.GetCode();
			this.selectedList.Items.Add(text4);
		}
		else
		{
			// The code is added to the selected list before its symbol is checked. When ItemCheck
			// is attached, the handler then finds the entry and adds no duplicate.
			this.selectedList.Items.Add(key.GetCode());
			foreach (ListViewItem listViewItem in this.symbolList.Items)
			{
				string text5 = listViewItem.Text;
				if (string.Compare(text5, key.GetCode(), true) == 0)
				{
					listViewItem.Checked = true;
					break;
				}
			}
		}
	}
	this.isLoaded = true;
	}
	/// <summary>
	/// Collects problems into one message and shows it in a single box. Returns false if any were
	/// found.
	/// </summary>
	private bool ValidateWatchlist()
	{
	bool result = true;
	string text = string.Empty;
	if (this.watchlistCombo.SelectedItem == null)
	{
		text = StringTable.LookupString(130565719);
	}
	else
	{
		string text2 = this.watchlistCombo.SelectedItem.ToString();
		if (string.IsNullOrEmpty(text2))
		{
			text = text + StringTable.LookupString(130564408);
		}
		// A code counts as new when the stored entries of the current watchlist do not hold it. A
		// new code that is already in the main form's watchlist is reported, and the scan stops at
		// the first one.
		List<ItemKey> list = NameStore.LoadEntries(NameStore.GetCurrentName());
		object obj = EventRouter.CallMainForm(EventKind.GetWatchlist, -1, this, null);
		List<ItemKey> list2 = (List<ItemKey>)obj;
		foreach (ListViewItem listViewItem in this.selectedList.Items)
		{
			bool flag = false;
			string text3 = listViewItem.Text;
			// "ABC" gives the code ABC, "G:ABC" gives ABC, and text with three or more parts is
			// skipped.
			string[] array = text3.Split(new char[]
			{
				':'
			});
			string text4 = null;
			if (array != null && array.Length != 0)
			{
				if (array.Length == 1)
				{
					text4 = array[0];
				}
				else
				{
					if (array.Length != 2)
					{
						continue;
					}
					text4 = array[1];
				}
				foreach (ItemKey key in list)
				{
					if (string.Compare(key.GetCode(), text4, true) == 0)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					bool flag2 = false;
					foreach (ItemKey key2 in list2)
					{
						if (string.Compare(key2.GetCode(), text4, true) == 0)
						{
							flag2 = true;
							break;
						}
					}
					if (flag2)
					{
						text = text + text4 + StringTable.LookupString(130565615);
						break;
					}
				}
			}
		}
	}
	if (text.Length > 0)
	{
		result = false;
		MessageBox.Show(this, text, StringTable.LookupString(130565560), MessageBoxButtons.OK);
	}
	return result;
	}
	/// <summary>
	/// Does nothing unless dirty. Otherwise it rebuilds the selected watchlist: it removes every
	/// stored entry, then adds back each listed item whose group matches a known feed name,
	/// ignoring case. The result is true on every path.
	/// </summary>
	private bool SaveWatchlist()
	{
	if (this.isDirty)
	{
		if (this.watchlistCombo.SelectedItem == null)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565748), new object[0]);
		}
		else
		{
			string text = this.watchlistCombo.SelectedItem.ToString();
			if (string.IsNullOrEmpty(text))
			{
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565737), new object[0]);
			}
			else
			{
				List<ItemKey> list = NameStore.LoadEntries(text);
				// The old entries are removed before the new ones are checked. Any item rejected
				// below is logged and is no longer stored.
				foreach (ItemKey key in list)
				{
					NameStore.RemoveEntry(text, key.GetCode(), key.GetGroup());
				}
				List<string> list2 = ExchangeRegistry.GetFeedNames();
				foreach (ListViewItem listViewItem in this.selectedList.Items)
				{
					string text2 = listViewItem.Text;
					if (string.IsNullOrEmpty(text2))
					{
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565635), new object[0]);
					}
					else
					{
						string[] array = text2.Split(new char[]
						{
							':'
						});
						if (array == null || array.Length == 0)
						{
							Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565635), new object[0]);
						}
						else
						{
							string text3 = null;
							string text4 = null;
							// "G:ABC" becomes group G and code ABC, and "ABC" takes the default
							// group. Any other number of parts leaves both null, which is logged
							// below.
							if (array.Length == 2)
							{
								text3 = array[0];
								text4 = array[1];
							}
							else
							{
								if (array.Length == 1)
								{
									text3 = StringTable.LookupString(130629612);
									text4 = array[0];
								}
							}
							if (string.IsNullOrEmpty(text3) || string.IsNullOrEmpty(text4))
							{
								Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130565692), new object[0]);
							}
							else
							{
								bool flag = false;
								foreach (string text5 in list2)
								{
									if (string.Compare(text5, text3, true) == 0)
									{
										flag = true;
										break;
									}
								}
								if (!flag)
								{
									Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130566109), new object[0]);
								}
								else
								{
									NameStore.AddEntry(text, text4, text3);
								}
							}
						}
					}
				}
				// Saving also makes this watchlist the current one, so a combo switch followed by
				// OK persists the selection.
				NameStore.SetCurrentName(text);
				this.isDirty = false;
			}
		}
	}
	return true;
	}
	/// <summary>
	/// Asks before discarding unsaved edits. It rejects a name that matches an existing section,
	/// ignoring case, then creates the section and selects it.
	/// </summary>
	private void CreateWatchlist()
	{
	if (this.isDirty)
	{
		DialogResult dialogResult = MessageBox.Show(StringTable.LookupString(130564824), StringTable.LookupString(130564758), MessageBoxButtons.OKCancel);
		if (dialogResult == DialogResult.Cancel)
		{
			return;
		}
	}
	NameInputDialog dialog = new NameInputDialog(StringTable.LookupString(130574559), StringTable.LookupString(130574582), false);
	dialog.ShowDialog();
	if (dialog.IsCancelled())
	{
		return;
	}
	string text = dialog.GetInput();
	List<string> list = NameStore.ListSections();
	foreach (string text2 in list)
	{
		if (string.Compare(text2, text, true) == 0)
		{
			MessageBox.Show(StringTable.LookupString(130574573));
			return;
		}
	}
	NameStore.CreateSection(text);
	this.watchlistCombo.Items.Add(text);
	// The user has agreed to discard the edits, so the selection change does not ask again.
	this.isDirty = false;
	// This assignment runs WatchlistCombo_SelectedIndexChanged. Because the name differs from
	// currentName, that handler reloads both lists for the new watchlist.
	this.watchlistCombo.SelectedItem = text;
	this.currentName = text;
	this.selectedList.Items.Clear();
	}
	/// <summary>
	/// Refuses to delete the last remaining watchlist and asks for confirmation. It returns
	/// RemoveSection's result, or false when nothing was removed.
	/// </summary>
	private bool DeleteWatchlist()
	{
	bool result = false;
	if (this.watchlistCombo.SelectedItem != null)
	{
		if (this.watchlistCombo.Items.Count <= 1)
		{
			MessageBox.Show(StringTable.LookupString(130574505), StringTable.LookupString(130620167));
		}
		else
		{
			string text = this.watchlistCombo.SelectedItem.ToString();
			if (!string.IsNullOrEmpty(text) && MessageBox.Show(StringTable.LookupString(130574410) + text, StringTable.LookupString(130574456), MessageBoxButtons.OKCancel) != DialogResult.Cancel)
			{
				result = NameStore.RemoveSection(text);
				this.watchlistCombo.Items.Remove(this.watchlistCombo.SelectedItem);
				this.isDirty = false;
			}
		}
	}
	return result;
	}
	private void WatchlistButton_Click(object sender, EventArgs e)
	{
	Button button = sender as Button;
	if (button == null)
	{
		return;
	}
	if (button == this.newButton)
	{
		this.CreateWatchlist();
		this.isDirty = true;
	}
	else
	{
		if (button == this.deleteButton)
		{
			// When the editor was clean, a successful delete is what makes it dirty and triggers
			// the host notification below.
			if (!this.isDirty)
			{
				this.isDirty = this.DeleteWatchlist();
			}
			else
			{
				this.DeleteWatchlist();
			}
		}
	}
	if (this.isDirty)
	{
		this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}
	}
	/// <summary>
	/// Reloads both lists for a newly chosen watchlist. It marks the editor dirty so that OK saves
	/// the new name as current.
	/// </summary>
	private void WatchlistCombo_SelectedIndexChanged(object sender, EventArgs e)
	{
	if (!this.isLoaded)
	{
		return;
	}
	if (this.isDirty)
	{
		DialogResult dialogResult = MessageBox.Show(StringTable.LookupString(130564824), StringTable.LookupString(130564758), MessageBoxButtons.OKCancel);
		if (dialogResult == DialogResult.Cancel)
		{
			// Cancelling restores the previous selection; this re-enters the handler, which
			// returns at once while isLoaded is false.
			this.isLoaded = false;
			this.watchlistCombo.SelectedItem = this.currentName;
			this.isLoaded = true;
			return;
		}
	}
	this.isDirty = false;
	string text = null;
	if (this.watchlistCombo.SelectedItem == null)
	{
		return;
	}
	text = this.watchlistCombo.SelectedItem.ToString();
	if (string.IsNullOrEmpty(text))
	{
		return;
	}
	// Reselecting the shown list, ignoring case, reloads nothing and leaves the editor clean.
	if (string.Compare(this.currentName, text, true) == 0)
	{
		return;
	}
	this.isDirty = true;
	this.currentName = text;
	this.isLoaded = false;
	this.symbolList.Items.Clear();
	this.selectedList.Items.Clear();
	string text2 = this.GetSymbolFilePath();
	FileStream fileStream = new FileStream(text2, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
	StreamReader streamReader = new StreamReader(fileStream);
	string text3 = null;
	while ((text3 = streamReader.ReadLine()) != null)
	{
		string[] array = text3.Split(new char[]
		{
			','
		});
		this.symbolList.Items.Add(array[0].ToUpper());
	}
	streamReader.Close();
	fileStream.Close();
	fileStream.Dispose();
	// Same rebuild as in LoadWatchlists. Bare codes go into the selected list before their symbols
	// are checked, so ItemCheck adds no duplicates.
	List<ItemKey> list = NameStore.LoadEntries(text);
	foreach (ItemKey key in list)
	{
		if (string.Compare(key.GetGroup(), StringTable.LookupString(130629612), true) != 0)
		{
			string text4 = key.GetGroup() + StringTable.LookupString(130615524) + key.GetCode();
			this.selectedList.Items.Add(text4);
		}
		else
		{
			this.selectedList.Items.Add(key.GetCode());
			foreach (ListViewItem listViewItem in this.symbolList.Items)
			{
				string text5 = listViewItem.Text;
				if (string.Compare(text5, key.GetCode(), true) == 0)
				{
					listViewItem.Checked = true;
					break;
				}
			}
		}
	}
	this.isLoaded = true;
	if (this.isLoaded)
	{
		this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, null);
	}
	}
	/// <summary>
	/// Passes each listed entry to the dialog as a group and code pair, giving bare codes the
	/// default group. After the dialog, it rebuilds the selected list from the returned pairs and
	/// drops any pair whose group is not a known feed name.
	/// </summary>
	private void MappingButton_Click(object sender, EventArgs e)
	{
	MappingEditorDialog dialog = new MappingEditorDialog();
	List<string[]> list = new List<string[]>();
	foreach (ListViewItem listViewItem in this.selectedList.Items)
	{
		string text = listViewItem.Text;
		string[] array = text.Split(new char[]
		{
			':'
		});
		if (array.Length == 1)
		{
			string[] array2 = new string[2];
			array2[0] = StringTable.LookupString(130629612);
			array2[1] = array[0];
			array = array2;
		}
		list.Add(array);
	}
	dialog.SetMappings(list);
	// The dialog opens at this control's Location coordinates.
	dialog.Location = new Point(this.Location.X, this.Location.Y);
	if (dialog.ShowDialog() != DialogResult.Cancel)
	{
		list = dialog.GetMappings();
		this.selectedList.Items.Clear();
		List<string> list2 = ExchangeRegistry.GetFeedNames();
		this.selectedList.Items.Clear();
		foreach (string[] dataArray in list)
		{
			string value = dataArray[0];
			string value2 = dataArray[1];
			bool flag = false;
			foreach (string text3 in list2)
			{
				if (string.Compare(dataArray[0], text3, true) == 0)
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				string text4 = null;
				// Default-group pairs show as bare codes and check their symbol. Other pairs show
				// with their group in front.
				if (string.Compare(value, StringTable.LookupString(130629612), true) == 0)
				{
					text4 = value2;
					foreach (ListViewItem listViewItem2 in this.symbolList.Items)
					{
						if (string.Compare(listViewItem2.Text, text4, true) == 0)
						{
							listViewItem2.Checked = true;
							break;
						}
					}
				}
				else
				{
					text4 = value + StringTable.LookupString(130615524) + value2;
				}
				this.selectedList.Items.Add(text4);
			}
		}
		this.isDirty = true;
		this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}
	}
	/// <summary>
	/// The symbol file sits in the configuration folder under a fixed file name.
	/// </summary>
	private string GetSymbolFilePath()
	{
	string text = ConfigStore2.GetFolderPath();
	text = Path.Combine(text, StringTable.LookupString(130566134));
	return text;
	}
	/// <summary>
	/// Symbol texts are stored in upper case, so upper-casing the query makes the prefix match
	/// ignore case. Typing "ab" selects the first symbol starting with "AB". Only the first match
	/// is selected and scrolled into view, and an empty query matches the first item.
	/// </summary>
	private void SearchBox_TextChanged(object sender, EventArgs e)
	{
	string text = this.searchBox.Text.ToUpper();
	foreach (ListViewItem listViewItem in this.symbolList.Items)
	{
		string text2 = listViewItem.Text;
		if (text2.StartsWith(text))
		{
			listViewItem.Selected = true;
			listViewItem.EnsureVisible();
			break;
		}
	}
	}
	/// <summary>
	/// Asks the main form for the symbol records. When it returns none, the existing file stays
	/// untouched. Otherwise it rewrites the file with seven fixed lines followed by one line per
	/// record.
	/// </summary>
	private void RefreshSymbolsButton_Click(object sender, EventArgs e)
	{
	object obj = EventRouter.CallMainForm(EventKind.GetNSESymbols, -1, this, null);
	List<DataRecord> list = obj as List<DataRecord>;
	if (list == null || list.Count == 0)
	{
		Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130566121), new object[0]);
		return;
	}
	string text = this.GetSymbolFilePath();
	// FileMode.Create truncates an existing file, so the old symbols are replaced rather than
	// appended to.
	FileStream fileStream = new FileStream(text, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
	StreamWriter streamWriter = new StreamWriter(fileStream);
	streamWriter.WriteLine(StringTable.LookupString(130654219));
	streamWriter.WriteLine(StringTable.LookupString(130656049));
	streamWriter.WriteLine(StringTable.LookupString(130660581));
	streamWriter.WriteLine(StringTable.LookupString(130660480));
	streamWriter.WriteLine(StringTable.LookupString(130654687));
	streamWriter.WriteLine(StringTable.LookupString(130660513));
	streamWriter.WriteLine(StringTable.LookupString(130660423));
	foreach (DataRecord record in list)
	{
		streamWriter.WriteLine(record.ToLine());
	}
	streamWriter.Flush();
	fileStream.Flush();
	streamWriter.Close();
	fileStream.Dispose();
	// The reload reads the watchlist back from NameStore, so unsaved changes to the selected list
	// are replaced by the stored entries.
	this.LoadWatchlists();
	}
	/// <summary>
	/// Remove is enabled only while at least one entry is selected.
	/// </summary>
	private void SelectedList_SelectedIndexChanged(object sender, EventArgs e)
	{
	if (this.selectedList.SelectedIndices.Count > 0)
	{
		this.removeButton.Enabled = true;
		return;
	}
	this.removeButton.Enabled = false;
	}
	/// <summary>
	/// Removes each selected entry. For bare codes and default-group entries, it also unchecks the
	/// matching symbol.
	/// </summary>
	private void RemoveButton_Click(object sender, EventArgs e)
	{
	if (this.selectedList.SelectedItems.Count == 0)
	{
		return;
	}
	foreach (ListViewItem listViewItem in this.selectedList.SelectedItems)
	{
		// The entry is removed before its symbol is unchecked, so the ItemCheck handler finds no
		// match and removes nothing twice.
		this.selectedList.Items.Remove(listViewItem);
		string text = listViewItem.Text;
		string text2 = null;
		string[] array = text.Split(new char[]
		{
			':'
		});
		if (array.Length <= 1 || string.Compare(array[0], StringTable.LookupString(130629612), true) == 0)
		{
			if (array.Length > 1)
			{
				text2 = array[1];
			}
			else
			{
				text2 = array[0];
			}
			foreach (ListViewItem listViewItem2 in this.symbolList.Items)
			{
				if (string.Compare(listViewItem2.Text, text2, true) == 0)
				{
					listViewItem2.Checked = false;
					break;
				}
			}
		}
	}
	this.isDirty = true;
	this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}
	private void SymbolList_SelectedIndexChanged(object sender, EventArgs e)
	{
	}
	protected override void Dispose(bool disposing)
	{
	if (disposing && this.components != null)
	{
		this.components.Dispose();
	}
	base.Dispose(disposing);
	}
	/// <summary>
	/// Lays out three docked columns. The left holds the search box over the checkbox symbol list,
	/// the centre holds Remove over the sorted selected list, and the right holds the watchlist
	/// combo, New, Delete, Mapping, Refresh and the backfill options.
	/// </summary>
	private void InitializeComponent()
	{
	this.bottomPanel = new Panel();
	this.mainPanel = new Panel();
	this.centerPanel = new Panel();
	this.selectedListPanel = new Panel();
	this.selectedList = new ListView();
	this.selectedColumn = new ColumnHeader();
	this.removePanel = new Panel();
	this.removeButton = new Button();
	this.leftPanel = new Panel();
	this.symbolListPanel = new Panel();
	this.symbolList = new ListView();
	this.symbolColumn = new ColumnHeader();
	this.searchPanel = new Panel();
	this.searchLabel = new Label();
	this.searchBox = new TextBox();
	this.rightPanel = new Panel();
	this.buttonPanel = new Panel();
	this.backfillDaysCombo = new ComboBox();
	this.daysLabel = new Label();
	this.backfillCheckBox = new CheckBox();
	this.refreshSymbolsButton = new Button();
	this.mappingButton = new Button();
	this.watchlistLabel = new Label();
	this.deleteButton = new Button();
	this.newButton = new Button();
	this.watchlistCombo = new ComboBox();
	this.mainPanel.SuspendLayout();
	this.centerPanel.SuspendLayout();
	this.selectedListPanel.SuspendLayout();
	this.removePanel.SuspendLayout();
	this.leftPanel.SuspendLayout();
	this.symbolListPanel.SuspendLayout();
	this.searchPanel.SuspendLayout();
	this.rightPanel.SuspendLayout();
	this.buttonPanel.SuspendLayout();
	base.SuspendLayout();
	this.bottomPanel.Dock = DockStyle.Bottom;
	this.bottomPanel.Location = new Point(0, 279);
	this.bottomPanel.Name = StringTable.LookupString(130622169);
	this.bottomPanel.Size = new Size(430, 0);
	this.bottomPanel.TabIndex = 2;
	this.mainPanel.Controls.Add(this.centerPanel);
	this.mainPanel.Controls.Add(this.leftPanel);
	this.mainPanel.Controls.Add(this.rightPanel);
	this.mainPanel.Dock = DockStyle.Fill;
	this.mainPanel.Location = new Point(0, 0);
	this.mainPanel.Name = StringTable.LookupString(130625387);
	this.mainPanel.Size = new Size(430, 279);
	this.mainPanel.TabIndex = 3;
	this.centerPanel.Controls.Add(this.selectedListPanel);
	this.centerPanel.Controls.Add(this.removePanel);
	this.centerPanel.Dock = DockStyle.Fill;
	this.centerPanel.Location = new Point(150, 0);
	this.centerPanel.Name = StringTable.LookupString(130566025);
	this.centerPanel.Size = new Size(170, 279);
	this.centerPanel.TabIndex = 3;
	this.selectedListPanel.Controls.Add(this.selectedList);
	this.selectedListPanel.Dock = DockStyle.Fill;
	this.selectedListPanel.Location = new Point(0, 24);
	this.selectedListPanel.Name = StringTable.LookupString(130566076);
	this.selectedListPanel.Size = new Size(170, 255);
	this.selectedListPanel.TabIndex = 3;
	this.selectedList.Columns.AddRange(new ColumnHeader[]
	{
		this.selectedColumn
	});
	this.selectedList.Dock = DockStyle.Fill;
	this.selectedList.HideSelection = false;
	this.selectedList.Location = new Point(0, 0);
	this.selectedList.Name = StringTable.LookupString(130572602);
	this.selectedList.Size = new Size(170, 255);
	this.selectedList.Sorting = SortOrder.Ascending;
	this.selectedList.TabIndex = 1;
	this.selectedList.UseCompatibleStateImageBehavior = false;
	this.selectedList.View = View.Details;
	this.selectedList.SelectedIndexChanged += new EventHandler(this.SelectedList_SelectedIndexChanged);
	this.selectedColumn.Width = 171;
	this.removePanel.Controls.Add(this.removeButton);
	this.removePanel.Dock = DockStyle.Top;
	this.removePanel.Location = new Point(0, 0);
	this.removePanel.Name = StringTable.LookupString(130566050);
	this.removePanel.Size = new Size(170, 24);
	this.removePanel.TabIndex = 2;
	this.removeButton.Enabled = false;
	this.removeButton.Location = new Point(34, 1);
	this.removeButton.Name = StringTable.LookupString(130565969);
	this.removeButton.Size = new Size(102, 23);
	this.removeButton.TabIndex = 2;
	this.removeButton.Text = StringTable.LookupString(130565967);
	this.removeButton.UseVisualStyleBackColor = true;
	this.removeButton.Click += new EventHandler(this.RemoveButton_Click);
	this.leftPanel.Controls.Add(this.symbolListPanel);
	this.leftPanel.Controls.Add(this.searchPanel);
	this.leftPanel.Dock = DockStyle.Left;
	this.leftPanel.Location = new Point(0, 0);
	this.leftPanel.Name = StringTable.LookupString(130566011);
	this.leftPanel.Size = new Size(150, 279);
	this.leftPanel.TabIndex = 2;
	this.symbolListPanel.Controls.Add(this.symbolList);
	this.symbolListPanel.Dock = DockStyle.Fill;
	this.symbolListPanel.Location = new Point(0, 24);
	this.symbolListPanel.Name = StringTable.LookupString(130565998);
	this.symbolListPanel.Size = new Size(150, 255);
	this.symbolListPanel.TabIndex = 2;
	this.symbolList.CheckBoxes = true;
	this.symbolList.Columns.AddRange(new ColumnHeader[]
	{
		this.symbolColumn
	});
	this.symbolList.Dock = DockStyle.Fill;
	this.symbolList.HideSelection = false;
	this.symbolList.Location = new Point(0, 0);
	this.symbolList.MultiSelect = false;
	this.symbolList.Name = StringTable.LookupString(130565917);
	this.symbolList.Size = new Size(150, 255);
	this.symbolList.TabIndex = 1;
	this.symbolList.UseCompatibleStateImageBehavior = false;
	this.symbolList.View = View.Details;
	this.symbolList.SelectedIndexChanged += new EventHandler(this.SymbolList_SelectedIndexChanged);
	this.symbolColumn.Width = 144;
	this.searchPanel.Controls.Add(this.searchLabel);
	this.searchPanel.Controls.Add(this.searchBox);
	this.searchPanel.Dock = DockStyle.Top;
	this.searchPanel.Location = new Point(0, 0);
	this.searchPanel.Name = StringTable.LookupString(130565902);
	this.searchPanel.Size = new Size(150, 24);
	this.searchPanel.TabIndex = 1;
	this.searchLabel.AutoSize = true;
	this.searchLabel.Location = new Point(3, 6);
	this.searchLabel.Name = StringTable.LookupString(130622425);
	this.searchLabel.Size = new Size(41, 13);
	this.searchLabel.TabIndex = 4;
	this.searchLabel.Text = StringTable.LookupString(130565949);
	this.searchBox.Location = new Point(48, 2);
	this.searchBox.Name = StringTable.LookupString(130565920);
	this.searchBox.Size = new Size(100, 20);
	this.searchBox.TabIndex = 3;
	this.searchBox.TextChanged += new EventHandler(this.SearchBox_TextChanged);
	this.rightPanel.Controls.Add(this.buttonPanel);
	this.rightPanel.Dock = DockStyle.Right;
	this.rightPanel.Location = new Point(320, 0);
	this.rightPanel.Name = StringTable.LookupString(130621804);
	this.rightPanel.Size = new Size(110, 279);
	this.rightPanel.TabIndex = 1;
	this.buttonPanel.Controls.Add(this.backfillDaysCombo);
	this.buttonPanel.Controls.Add(this.daysLabel);
	this.buttonPanel.Controls.Add(this.backfillCheckBox);
	this.buttonPanel.Controls.Add(this.refreshSymbolsButton);
	this.buttonPanel.Controls.Add(this.mappingButton);
	this.buttonPanel.Controls.Add(this.watchlistLabel);
	this.buttonPanel.Controls.Add(this.deleteButton);
	this.buttonPanel.Controls.Add(this.newButton);
	this.buttonPanel.Controls.Add(this.watchlistCombo);
	this.buttonPanel.Dock = DockStyle.Fill;
	this.buttonPanel.Location = new Point(0, 0);
	this.buttonPanel.Name = StringTable.LookupString(130642524);
	this.buttonPanel.Size = new Size(110, 279);
	this.buttonPanel.TabIndex = 2;
	this.backfillDaysCombo.FormattingEnabled = true;
	this.backfillDaysCombo.Location = new Point(32, 229);
	this.backfillDaysCombo.Name = StringTable.LookupString(130621985);
	this.backfillDaysCombo.Size = new Size(58, 21);
	this.backfillDaysCombo.TabIndex = 6;
	this.daysLabel.AutoSize = true;
	this.daysLabel.Location = new Point(3, 232);
	this.daysLabel.Name = StringTable.LookupString(130615258);
	this.daysLabel.Size = new Size(31, 13);
	this.daysLabel.TabIndex = 5;
	this.daysLabel.Text = StringTable.LookupString(130666259);
	this.backfillCheckBox.AutoSize = true;
	this.backfillCheckBox.Location = new Point(3, 212);
	this.backfillCheckBox.Name = StringTable.LookupString(130570460);
	this.backfillCheckBox.RightToLeft = RightToLeft.Yes;
	this.backfillCheckBox.Size = new Size(85, 17);
	this.backfillCheckBox.TabIndex = 4;
	this.backfillCheckBox.Text = StringTable.LookupString(130570442);
	this.backfillCheckBox.UseVisualStyleBackColor = true;
	this.refreshSymbolsButton.Location = new Point(2, 158);
	this.refreshSymbolsButton.Name = StringTable.LookupString(130653809);
	this.refreshSymbolsButton.Size = new Size(88, 37);
	this.refreshSymbolsButton.TabIndex = 1;
	this.refreshSymbolsButton.Text = StringTable.LookupString(130570470);
	this.refreshSymbolsButton.UseVisualStyleBackColor = true;
	this.refreshSymbolsButton.Click += new EventHandler(this.RefreshSymbolsButton_Click);
	this.mappingButton.Location = new Point(2, 120);
	this.mappingButton.Name = StringTable.LookupString(130565445);
	this.mappingButton.Size = new Size(88, 37);
	this.mappingButton.TabIndex = 1;
	this.mappingButton.Text = StringTable.LookupString(130565492);
	this.mappingButton.UseVisualStyleBackColor = true;
	this.mappingButton.Click += new EventHandler(this.MappingButton_Click);
	this.watchlistLabel.AutoSize = true;
	this.watchlistLabel.Location = new Point(0, 7);
	this.watchlistLabel.Name = StringTable.LookupString(130615198);
	this.watchlistLabel.Size = new Size(72, 13);
	this.watchlistLabel.TabIndex = 3;
	this.watchlistLabel.Text = StringTable.LookupString(130575073);
	this.deleteButton.Location = new Point(2, 70);
	this.deleteButton.Name = StringTable.LookupString(130574994);
	this.deleteButton.Size = new Size(88, 23);
	this.deleteButton.TabIndex = 2;
	this.deleteButton.Text = StringTable.LookupString(130575029);
	this.deleteButton.UseVisualStyleBackColor = true;
	this.deleteButton.Click += new EventHandler(this.WatchlistButton_Click);
	this.newButton.Location = new Point(2, 48);
	this.newButton.Name = StringTable.LookupString(130575014);
	this.newButton.Size = new Size(88, 23);
	this.newButton.TabIndex = 2;
	this.newButton.Text = StringTable.LookupString(130574940);
	this.newButton.UseVisualStyleBackColor = true;
	this.newButton.Click += new EventHandler(this.WatchlistButton_Click);
	this.watchlistCombo.FormattingEnabled = true;
	this.watchlistCombo.Location = new Point(3, 25);
	this.watchlistCombo.Name = StringTable.LookupString(130574924);
	this.watchlistCombo.Size = new Size(87, 21);
	this.watchlistCombo.TabIndex = 1;
	this.watchlistCombo.SelectedIndexChanged += new EventHandler(this.WatchlistCombo_SelectedIndexChanged);
	this.AutoScaleDimensions = new SizeF(6f, 13f);
	this.AutoScaleMode = AutoScaleMode.Font;
	this.Controls.Add(this.mainPanel);
	this.Controls.Add(this.bottomPanel);
	this.Name = StringTable.LookupString(130570393);
	this.Size = new Size(430, 279);
	this.mainPanel.ResumeLayout(false);
	this.centerPanel.ResumeLayout(false);
	this.selectedListPanel.ResumeLayout(false);
	this.removePanel.ResumeLayout(false);
	this.leftPanel.ResumeLayout(false);
	this.symbolListPanel.ResumeLayout(false);
	this.searchPanel.ResumeLayout(false);
	this.searchPanel.PerformLayout();
	this.rightPanel.ResumeLayout(false);
	this.buttonPanel.ResumeLayout(false);
	this.buttonPanel.PerformLayout();
	base.ResumeLayout(false);
	}
}
