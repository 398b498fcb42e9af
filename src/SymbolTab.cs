/*
 * Keeps settings pages that edit stored lists, imports quote history, and folds history records
 * into one-minute bars. MainView hosts three pages, sends commands down to them and passes their
 * DataChanged notices up to its own host. SymbolTab and QuoteTab fill their grids from storage
 * when built, mark themselves dirty on any edit or row removal, and write back only when dirty.
 * QuoteImporter downloads a quote file into a temporary file and parses its rows into
 * HistoryRecord objects, keeping those inside the source's session window. BarAggregator2 merges
 * such records into time-sorted one-minute bars, and ItemEditorDialog converts between a multiline
 * text box and a list of uppercased lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Single-column grid page whose rows are loaded from and saved to NameStore; isDirty gates saving,
/// so Enable and Apply write only after an edit or a removal.
/// </summary>
internal sealed class SymbolTab : FormBase
{
  /// <summary>
  /// Receives DataChanged notices from OnDataChanged; MainView.InitPages passes the MainView itself
  /// here.
  /// </summary>
  private IWatchlistHost host;
  /// <summary>
  /// Set by OnDataChanged and cleared by the constructor and after each save in SaveItems.
  /// </summary>
  private bool isDirty;
  private IContainer components;
  private DataGridView grid;

  internal SymbolTab(IWatchlistHost parent)
  {
    host = parent;
    InitializeComponent();
    InitGrid();
    isDirty = false;
    // The handlers are attached only after InitGrid has filled the grid, so loading the stored
    // rows does not mark the page dirty or notify the host.
    grid.CellEndEdit += new DataGridViewCellEventHandler(OnCellEndEdit);
    grid.RowsRemoved += new DataGridViewRowsRemovedEventHandler(OnRowsRemoved);
  }

  /// <summary>
  /// Logs entry and exit around the dispatch; only UIInternal events reach HandleUiAction, and any
  /// other kind returns null.
  /// </summary>
  public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
  {
      object localObject = null;
      
      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130548893), new object[] { kind });
      
      switch (kind)
      {
        case EventKind.UIInternal: localObject = HandleUiAction(action, data); break;
      }
      
      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130548897), new object[] { kind });
      
      return localObject;
  }
  
  /// <summary>
  /// The action code is cast to ActionKind; codes not listed here, DataChanged among them, return
  /// null.
  /// </summary>
  private object HandleUiAction(int action, object data)
  {
    object obj = null;
    switch ((ActionKind)action)
    {
      // Enable and Apply both save the grid; SaveSettings only returns true.
      case ActionKind.Enable: obj = SaveItems(); break;
      case ActionKind.SaveSettings: obj = true; break;
      case ActionKind.Apply: obj = SaveItems(); break;
      case ActionKind.CancelSettings: obj = ValidateSettings(); break;
    }
    return obj;
  }

  /// <summary>
  /// Removing rows counts as a change even though no cell was edited, so deleting entries alone is
  /// enough for SaveItems to write the shorter list.
  /// </summary>
  private void OnRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
  {
     OnDataChanged(this, new EventArgs());
  }

  /// <summary>
  /// Raised when a cell leaves edit mode, whether or not its value changed, so with EditOnEnter
  /// just entering and leaving a cell marks the page dirty.
  /// </summary>
  private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
  {
    OnDataChanged(this, new EventArgs());
  }
  
  /// <summary>
  /// Adds one column that uses the same looked-up string as name and header, then appends one row
  /// per stored item; a null or empty list leaves only the column.
  /// </summary>
  private void InitGrid()
  {
    grid.Columns.Add(StringTable.LookupString(130629304), StringTable.LookupString(130629304));
    grid.Columns[0].Width = 270;
    List<string> values = NameStore.LoadDefaultItems();
    if ((values == null) || (values.Count <= 0))
      return;
    
    for (int i = 0; i < values.Count; i++)
    {
      DataGridViewRow dgRow = new DataGridViewRow();
      string address = values[i];
      dgRow.CreateCells(grid);
      dgRow.Cells[0].Value = address;
      grid.Rows.Add(dgRow);
    }
  }

  private bool ValidateSettings()
  {
    bool isValid = true;
    string errorDescription = string.Empty;
    if (errorDescription.Length > 0)
    {
      isValid = false;
      MessageBox.Show((IWin32Window) this, errorDescription, StringTable.LookupString(130554364), MessageBoxButtons.OK);
    }
    return isValid;
  }
  
  /// <summary>
  /// Walks every row, trims and uppercases the first cell, and keeps the first occurrence of each
  /// value in grid order; for example " abc", "ABC " and "xyz" save as ABC and XYZ. Rows whose cell
  /// value is null are skipped, but a cell holding only spaces saves as an empty string. Returns
  /// true whether or not anything was written.
  /// </summary>
  private bool SaveItems()
  {
    if (isDirty)
    {
      List<string> blockedList = new List<string>();
      // Serves only as a set of values already taken; the List keeps their order.
      Hashtable duplicateData = new Hashtable();
      foreach (DataGridViewRow row in grid.Rows)
      {
        if ((row.Cells[0] != null) && (row.Cells[0].Value != null))
        {
          string blockedSender = row.Cells[0].Value.ToString().Trim().ToUpper();
          if (duplicateData[blockedSender] == null)
          {
            duplicateData[blockedSender] = blockedSender;
            blockedList.Add(blockedSender);
          }
        }
      }
      NameStore.SaveDefaultItems(blockedList);
      // Cleared after the save, so a second Apply with no further edits writes nothing.
      isDirty = false;
    }
    return true;
  }

  /// <summary>
  /// Forwards DataChanged to the host with this page as sender and the original sender as data;
  /// MainView passes that notice up to its own host.
  /// </summary>
  private void OnDataChanged(object sender, EventArgs e)
  {
     isDirty = true;
     host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.DataChanged, this, sender);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
      components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// Fills the page with the grid; EditOnEnter starts editing as soon as a cell gets focus, and
  /// columns may be reordered.
  /// </summary>
  private void InitializeComponent()
  {
    grid = new DataGridView();
    ((ISupportInitialize) grid).BeginInit();
    this.SuspendLayout();
    grid.AllowUserToOrderColumns = true;
    grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
    grid.Cursor = Cursors.Default;
    grid.Dock = DockStyle.Fill;
    grid.EditMode = DataGridViewEditMode.EditOnEnter;
    grid.Location = new Point(0, 0);
    grid.Name = StringTable.LookupString(130550543);
    grid.Size = new Size(406, 266);
    grid.TabIndex = 0;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.Controls.Add(grid);
    this.Name = StringTable.LookupString(130640259);
    this.Size = new Size(406, 266);
    ((ISupportInitialize) grid).EndInit();
    this.ResumeLayout(false);
  }
}

/// <summary>
/// Two-column counterpart of SymbolTab backed by XmlEntryStorage: column 0 holds each entry's short
/// name and column 1 its display name.
/// </summary>
internal sealed class QuoteTab : FormBase
{
  private IWatchlistHost host;
  private bool isDirty;
  private IContainer components;
  private DataGridView grid;

  internal QuoteTab(IWatchlistHost parent)
  {
    host = parent;
    InitializeComponent();
    InitGrid();
    isDirty = false;
    // As in SymbolTab, hooking the handlers after InitGrid keeps the initial load from counting as
    // an edit.
    grid.CellEndEdit += new DataGridViewCellEventHandler(OnCellEndEdit);
    grid.RowsRemoved += new DataGridViewRowsRemovedEventHandler(OnRowsRemoved);
  }

  public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
  {
      object localObject = null;
      
      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130564227), new object[] { kind });
      
      switch (kind)
      {
        case EventKind.UIInternal: localObject = HandleUiAction(action, data); break;
      }
      
      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130564267), new object[] { kind });
      
      return localObject;
  }
  
  private object HandleUiAction(int action, object data)
  {
    object obj = null;
    switch ((ActionKind)action)
    {
      case ActionKind.Enable: obj = SaveEntries(); break;
      case ActionKind.SaveSettings: obj = true; break;
      case ActionKind.Apply: obj = SaveEntries(); break;
      case ActionKind.CancelSettings: obj = ValidateSettings(); break;
    }
    return obj;
  }

  private void OnRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
  {
     OnDataChanged(this, new EventArgs());
  }

  private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
  {
    OnDataChanged(this, new EventArgs());
  }
  
  /// <summary>
  /// Two widths of 135 together match the 270 that SymbolTab gives its single column.
  /// </summary>
  private void InitGrid()
  {
    grid.Columns.Add(StringTable.LookupString(130564210), StringTable.LookupString(130564210));
    grid.Columns.Add(StringTable.LookupString(130548948), StringTable.LookupString(130548948));
    grid.Columns[0].Width = 135;
    grid.Columns[1].Width = 135;
    foreach (ProfileNames allocatedArea in XmlEntryStorage.LoadEntries())
    {
      DataGridViewRow dgRow = new DataGridViewRow();
      dgRow.CreateCells(grid);
      dgRow.Cells[0].Value = allocatedArea.GetShortName();
      dgRow.Cells[1].Value = allocatedArea.GetDisplayName();
      grid.Rows.Add(dgRow);
    }
  }
  
  private bool ValidateSettings()
  {
    bool isValid = true;
    string errorDescription = string.Empty;
    if (errorDescription.Length > 0)
    {
      isValid = false;
      MessageBox.Show((IWin32Window) this, errorDescription, StringTable.LookupString(130554364), MessageBoxButtons.OK);
    }
    return isValid;
  }
  
  /// <summary>
  /// A row is saved only when both cells hold values; each value is trimmed but, unlike SymbolTab,
  /// neither uppercased nor deduplicated, so a row with a null second cell is dropped while two
  /// identical rows are both saved.
  /// </summary>
  private bool SaveEntries()
  {
    // Only this page's cell edits and row removals set isDirty.
    if (isDirty)
    {
      List<ProfileNames> areaList = new List<ProfileNames>();
      foreach (DataGridViewRow row in grid.Rows)
      {
        if ((row.Cells[0] != null) && (row.Cells[0].Value != null) && ((row.Cells[1] != null) && (row.Cells[1].Value != null)))
        {
          string area = row.Cells[0].Value.ToString().Trim();
          string type = row.Cells[1].Value.ToString().Trim();
          ProfileNames allocatedArea = new ProfileNames();
          allocatedArea.SetDisplayName(type);
          allocatedArea.SetShortName(area);
          areaList.Add(allocatedArea);
        }
      }
      XmlEntryStorage.SaveEntries(areaList);
      isDirty = false;
    }
    return true;
  }

  private void OnDataChanged(object sender, EventArgs e)
  {
     isDirty = true;
     host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.DataChanged, this, sender);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
      components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    grid = new DataGridView();
    ((ISupportInitialize) grid).BeginInit();
    this.SuspendLayout();
    grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
    grid.Dock = DockStyle.Fill;
    grid.EditMode = DataGridViewEditMode.EditOnEnter;
    grid.Location = new Point(0, 0);
    grid.Name = StringTable.LookupString(130550543);
    grid.Size = new Size(406, 266);
    grid.TabIndex = 0;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.Controls.Add(grid);
    this.Name = StringTable.LookupString(130564192);
    this.Size = new Size(406, 266);
    ((ISupportInitialize) grid).EndInit();
    this.ResumeLayout(false);
  }
}


/// <summary>
/// Merges HistoryRecord entries into one bar per clock minute.
/// </summary>
internal sealed class BarAggregator2
{
   /// <summary>
   /// Running state for one minute: FirstTime and LastTime track the earliest and latest record
   /// times so Open and Close follow them, while High, Low, PeakLevel and Volume take in every
   /// record.
   /// </summary>
   private sealed class BarAccumulator
   {
      internal System.DateTime FirstTime;
      internal System.DateTime LastTime;
      internal float Open;
      internal float High;
      internal float Low;
      internal float Close;
      internal float Volume;
      internal float PeakLevel;
      internal uint Sequence;
      internal string Exchange;
      internal string Symbol;

      public BarAccumulator()
      {
      }
   }

   public BarAggregator2()
   {
   }

   /// <summary>
   /// Works in two passes: the first buckets each record by minute and updates that bucket, the
   /// second turns each bucket into a new HistoryRecord stamped at the start of its minute, and the
   /// list is then sorted. On any exception the error is logged and whatever bars were already
   /// added are returned, possibly unsorted.
   /// </summary>
   internal static System.Collections.Generic.List<HistoryRecord> AggregateBars(System.Collections.Generic.List<HistoryRecord> records)
   {
      System.Collections.Generic.List<HistoryRecord> list = new System.Collections.Generic.List<HistoryRecord>();
      long ticksPerMinute = 0L;
      System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
      System.DateTime start = new System.DateTime(2009, 1, 1, 1, 1, 1);
      System.DateTime end = new System.DateTime(2009, 1, 1, 1, 2, 1);
      // The two instants are one minute apart, so this is 600,000,000 ticks (60 seconds times
      // 10,000,000 ticks per second).
      ticksPerMinute = end.Ticks - start.Ticks;
      try
      {
          foreach (HistoryRecord record in records)
          {
              System.DateTime time = new System.DateTime((int)record.GetYear(), (int)record.GetMonth(), (int)record.GetDay(), (int)record.GetHour(), (int)record.GetMinute(), (int)record.GetSecond(), (int)record.GetMillisecond());
              MarketSessionFilter filter = SettingsCache.GetExchangeFilter(record.GetSymbol());
              // Records whose symbol matches this looked-up string skip the session check
              // entirely. For other records a missing filter is logged but the record is still
              // aggregated, while a record outside the open session is dropped.
              if (string.Compare(record.GetSymbol(), StringTable.LookupString(130624236), true) != 0)
              {
                  if (filter == null)
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658768), new object[] { record.GetSymbol() });
                  }
                  else if (!filter.IsOpenAt(time, true))
                  {
                      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130658361), new object[] { record });
                      continue;
                  }
              }

              // Integer division floors to the minute: records at 10:03:10 and 10:03:45 share a
              // key, and 10:04:00 starts a new one. The key depends only on time, so all records
              // in one minute share a bucket, whose Exchange and Symbol come from the first record
              // seen.
              long key = time.Ticks / ticksPerMinute;
              BarAccumulator bucket = hashtable[key] as BarAccumulator;
              if (bucket == null)
              {
                  bucket = new BarAccumulator
                  {
                      Exchange = record.GetName(),
                      Symbol = record.GetSymbol(),
                      FirstTime = time,
                      LastTime = time,
                      Close = record.GetClose(),
                      High = record.GetHigh(),
                      Low = record.GetLow(),
                      PeakLevel = record.GetAverage(),
                      Open = record.GetOpen(),
                      Volume = record.GetVolume()
                  };
                  record.SetToken(record.GetToken());
                  hashtable.Add(key, bucket);
              }
              else
              {
                  // Open moves only when an earlier record arrives and Close only when a later one
                  // does, so input order does not matter; a record tied with FirstTime or LastTime
                  // keeps the earlier choice.
                  if (time < bucket.FirstTime)
                  {
                      bucket.FirstTime = time;
                      bucket.Open = record.GetOpen();
                  }
                  else if (time > bucket.LastTime)
                  {
                      bucket.LastTime = time;
                      bucket.Close = record.GetClose();
                  }
                  // Volume is summed, while PeakLevel, High and Low keep the extreme value across
                  // all records.
                  bucket.Volume += record.GetVolume();
                  if (record.GetAverage() > bucket.PeakLevel)
                  {
                      bucket.PeakLevel = record.GetAverage();
                  }
                  if (record.GetHigh() > bucket.High)
                  {
                      bucket.High = record.GetHigh();
                  }
                  if (record.GetLow() < bucket.Low)
                  {
                      bucket.Low = record.GetLow();
                  }
              }
          }

          foreach (long key in hashtable.Keys)
          {
              BarAccumulator bucket = hashtable[key] as BarAccumulator;
              if (bucket == null)
              {
                  Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658807), new object[0]);
                  continue;
              }
              HistoryRecord bar = new HistoryRecord();
              // key times ticksPerMinute rebuilds the floored time, so Second is always 0 here;
              // Millisecond and Sequence are zeroed explicitly.
              System.DateTime barTime = new System.DateTime(key * ticksPerMinute);
              bar.SetName(bucket.Exchange);
              bar.SetSymbol(bucket.Symbol);
              bar.SetClose(bucket.Close);
              bar.SetHigh(bucket.High);
              bar.SetLow(bucket.Low);
              bar.SetOpen(bucket.Open);
              // Every bar gets token 60, the value QuoteImporter stores as its period when
              // interval is 1 or less.
              bar.SetToken(60u);
              bar.SetYear((ushort)barTime.Year);
              bar.SetMonth((byte)barTime.Month);
              bar.SetDay((byte)barTime.Day);
              bar.SetHour((byte)barTime.Hour);
              bar.SetMinute((byte)barTime.Minute);
              bar.SetSecond((byte)barTime.Second);
              bar.SetMillisecond((ushort)0);
              bar.SetSequence((ushort)0);
              bar.SetAverage(bucket.PeakLevel);
              bar.SetVolume(bucket.Volume);
              list.Add(bar);
          }
          // Sorting is needed because Hashtable enumeration order is unspecified.
          list.Sort(new Comparison<HistoryRecord>(CompareByTime));
      }
      catch (Exception exception)
      {
          Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658793), new object[0]);
          Logger.LogExceptionWithMessage(StringTable.LookupString(130658743), exception);
      }
      return list;
   }

   /// <summary>
   /// Null records sort before all others and two nulls are equal; otherwise records compare by
   /// date and time to the second, ignoring milliseconds, which the bars built above set to zero
   /// anyway.
   /// </summary>
   private static int CompareByTime(HistoryRecord left, HistoryRecord right)
   { 
      long leftTicks;           
      long rightTicks;
      int result;
      if (left == null)
      {        
          return ((right == null) ? 0 : -1);
      }
      if (right == null)
      {            
         return 1;
      }
      leftTicks = new System.DateTime((int)left.GetYear(), (int)left.GetMonth(), (int)left.GetDay(), (int)left.GetHour(), (int)left.GetMinute(), (int)left.GetSecond()).Ticks;
      rightTicks = new System.DateTime((int)right.GetYear(), (int)right.GetMonth(), (int)right.GetDay(), (int)right.GetHour(), (int)right.GetMinute(), (int)right.GetSecond()).Ticks;
      result = leftTicks.CompareTo(rightTicks);
      return result;
   }
}

/// <summary>
/// Index starts at -1 rather than 0, so an unset index differs from the first position.
/// </summary>
internal sealed class QueuedEvent
{
  internal EventKind Kind = EventKind.None;
  internal int Index = -1;
  internal object Value;
  internal object Tag;
}

/// <summary>
/// Text-box editor for a list of items: WriteLines fills the box, ReadLines parses it, and the two
/// buttons only set DialogResult.
/// </summary>
internal sealed class ItemEditorDialog : Form
{
  private IContainer components;
  private Panel buttonPanel;
  private Panel textPanel;
  private TextBox itemsTextBox;
  private Button okButton;
  private Button cancelButton;

  internal ItemEditorDialog()
  {
    InitializeComponent();
  }

  /// <summary>
  /// Replaces one looked-up string with another, splits on '\n', then trims and uppercases each
  /// piece. Empty pieces are kept, so text ending in '\n' yields a trailing empty item; empty text
  /// returns an empty list.
  /// </summary>
  internal List<string> ReadLines()
  {
    List<string> values = new List<string>();
    if ((itemsTextBox.Text == null) || (itemsTextBox.Text.Length == 0))
      return values;
    
    string csvContent = itemsTextBox.Text;
    csvContent = csvContent.Replace(StringTable.LookupString(130614810), StringTable.LookupString(130635959));
    string[] asses = csvContent.Split(new[] { '\n' });
    if ((asses == null) || (asses.Length == 0))
      return values;
    
    foreach (string address in asses)
      values.Add(address.Trim().ToUpper());
      
    return values;
  }


  /// <summary>
  /// Appends each item followed by the same looked-up string that ReadLines replaces first.
  /// Existing text is not cleared, so calling it twice repeats the items; a null or empty list
  /// leaves the box unchanged.
  /// </summary>
  internal void WriteLines(List<string> lines)
  {
    List<string> values = lines;
    if ((values == null) || (values.Count == 0))
      return;
      
    foreach (string address in values)
      itemsTextBox.AppendText(address + StringTable.LookupString(130614810));
  }
  
  /// <summary>
  /// Setting DialogResult on a form shown with ShowDialog closes it and hands this value back to
  /// the caller.
  /// </summary>
  private void OnOkClick(object sender, EventArgs e)
  {
     DialogResult = DialogResult.OK;
  }

  private void OnCancelClick(object sender, EventArgs e)
  {
     DialogResult = DialogResult.Cancel;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
      components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    buttonPanel = new Panel();
    cancelButton = new Button();
    okButton = new Button();
    textPanel = new Panel();
    itemsTextBox = new TextBox();
    buttonPanel.SuspendLayout();
    textPanel.SuspendLayout();
    this.SuspendLayout();
    buttonPanel.Controls.Add(cancelButton);
    buttonPanel.Controls.Add(okButton);
    buttonPanel.Dock = DockStyle.Bottom;
    buttonPanel.Location = new Point(0, 274);
    buttonPanel.Name = StringTable.LookupString(130625387);
    buttonPanel.Size = new Size(270, 32);
    buttonPanel.TabIndex = 0;
    cancelButton.BackColor = SystemColors.Control;
    cancelButton.ForeColor = SystemColors.ControlText;
    cancelButton.Location = new Point(134, 6);
    cancelButton.Name = StringTable.LookupString(130619462);
    cancelButton.Size = new Size(81, 23);
    cancelButton.TabIndex = 0;
    cancelButton.Text = StringTable.LookupString(130619510);
    cancelButton.UseVisualStyleBackColor = false;
    cancelButton.Click += new EventHandler(OnCancelClick);
    okButton.BackColor = SystemColors.Control;
    okButton.ForeColor = SystemColors.ControlText;
    okButton.Location = new Point(47, 6);
    okButton.Name = StringTable.LookupString(130614797);
    okButton.Size = new Size(81, 23);
    okButton.TabIndex = 0;
    okButton.Text = StringTable.LookupString(130614833);
    okButton.UseVisualStyleBackColor = false;
    okButton.Click += new EventHandler(OnOkClick);
    textPanel.Controls.Add(itemsTextBox);
    textPanel.Dock = DockStyle.Fill;
    textPanel.Location = new Point(0, 0);
    textPanel.Name = StringTable.LookupString(130621804);
    textPanel.Size = new Size(270, 274);
    textPanel.TabIndex = 1;
    itemsTextBox.Dock = DockStyle.Fill;
    itemsTextBox.Location = new Point(0, 0);
    itemsTextBox.Multiline = true;
    itemsTextBox.Name = StringTable.LookupString(130635967);
    itemsTextBox.ScrollBars = ScrollBars.Vertical;
    itemsTextBox.Size = new Size(270, 274);
    itemsTextBox.TabIndex = 1;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(270, 306);
    this.Controls.Add(textPanel);
    this.Controls.Add(buttonPanel);
    this.ForeColor = SystemColors.Control;
    this.Name = StringTable.LookupString(130564525);
    this.Text = StringTable.LookupString(130564525);
    buttonPanel.ResumeLayout(false);
    textPanel.ResumeLayout(false);
    textPanel.PerformLayout();
    this.ResumeLayout(false);
  }
}

internal sealed class QuoteImporter
{
  public QuoteImporter()
  {
  }

  /// <summary>
  /// Normalizes the ticker and interval, checks the source, downloads into a temporary file and
  /// then parses it. A header supplies a time offset, and each six-field row after it becomes a
  /// record if its time of day falls in the source's session window. Every failure path returns the
  /// records gathered so far, often an empty list.
  /// </summary>
  internal static List<HistoryRecord> ImportQuotes(string source, string symbol, uint period, int interval)
  {
    MarketSessionFilter filter;

    Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130658731), new object[] { source, symbol, interval });
    string sourceName = source;
    string ticker = symbol;
    List<HistoryRecord> records = new List<HistoryRecord>();
    if (string.IsNullOrEmpty(ticker) || string.IsNullOrEmpty(sourceName))
    {
      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658674), new object[0]);
    }
    if (string.Compare(ticker, StringTable.LookupString(130645962), true) == 0)
    {
      ticker = StringTable.LookupString(130654219);
    }
    if ((string.Compare(ticker, StringTable.LookupString(130654268), true) == 0) || (string.Compare(ticker, StringTable.LookupString(130654252), true) == 0))
    {
      ticker = StringTable.LookupString(130654687);
    }
    // Only two intervals come out of this step: 1 or less becomes 1 with period 60, and anything
    // larger becomes 5 with period 300, so for example 3 becomes 5. The incoming period is always
    // replaced.
    if (interval <= 1)
    {
      interval = 1;
      period = 60u;
    }
    else
    {
      interval = 5;
      period = 300u;
    }
    if (((string.Compare(sourceName, StringTable.LookupString(130629612), true) == 0) || (string.Compare(sourceName, StringTable.LookupString(130620606), true) == 0)) || (string.Compare(sourceName, StringTable.LookupString(130661950), true) == 0))
    {
      // For these three sources, matched without regard to case, longer tickers are cut, so a
      // twelve-character ticker keeps its first nine.
      ticker = (ticker.Length > 9) ? ticker.Substring(0, 9) : ticker;
    }
    // Excluded tickers get a prefix and skip the suffix rules. The source checks from here on use
    // exact, case-sensitive equality, and a source matching none of the listed names nulls the
    // ticker, so the method returns before downloading.
    if (ExclusionFilter.IsExcluded(source, ticker))
    {
      ticker = StringTable.LookupString(130661942) + ticker;
    }
    else if (source == StringTable.LookupString(130629612))
    {
      if (!ticker.EndsWith(StringTable.LookupString(130631069)))
      {
        ticker = ticker + StringTable.LookupString(130631069);
      }
    }
    else if (source == StringTable.LookupString(130620606))
    {
      if (!ticker.EndsWith(StringTable.LookupString(130640982)))
      {
        ticker = ticker + StringTable.LookupString(130640982);
      }
    }
    else if (!((source == StringTable.LookupString(130661950)) || (source == StringTable.LookupString(130624236)) || (source == StringTable.LookupString(130624144))))
    {
      ticker = null;
    }
    if (string.IsNullOrEmpty(ticker))
    {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658567), new object[] { source });
        return records;
    }
    // The temporary file receives the download; once the try block below is entered, the finally
    // block deletes it.
    string tempFile = Path.GetTempFileName();
    LoginService loginService = LoginService.GetInstance();
    if (loginService == null)
    {
      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658605), new object[0]);
      return records;
    }
    string url = StringTable.LookupString(130659056);
    // The ticker goes through a string replacement before it is placed into the URL template along
    // with the interval.
    ticker = ticker.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
    url = url.Replace(StringTable.LookupString(130631435), ticker);
    url = url.Replace(StringTable.LookupString(130654838), interval.ToString());
    loginService.DownloadPage(url, StringTable.LookupString(130640935), tempFile);
    StreamReader reader = null;
    try
    {
          reader = new StreamReader(tempFile);
          // The filter is looked up by source, and its settings supply the offset fallback and the
          // minute-of-day window used below; returning here still runs the finally block, so the
          // file is closed and deleted.
          if ((filter = SettingsCache.GetExchangeFilter(source)) == null)
          {
              Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658882), new object[] { source });
              return records;
          }
          long baseTimestamp = 1267155000L;
          DateTime baseTime = new DateTime(2010, 2, 26, 3, 30, 0);
          string line = null;
          // The header layout is fixed: three lines are skipped and the fifth line is kept, unless
          // it starts with a certain prefix, in which case the sixth replaces it; nine more lines
          // are then skipped before the data rows. The text between the kept line's first and
          // second ':' is read as the offset in seconds.
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          line = reader.ReadLine();
          line = reader.ReadLine();
          if (line.ToLower().StartsWith(StringTable.LookupString(130658844)))
          {
              line = reader.ReadLine();
          }
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          reader.ReadLine();
          string[] fields = line.Split(new char[] { ':' });
          long offset = 0L;
          // If that text does not parse, and always for the source checked next, the filter's
          // ThirdValue is multiplied by 60 to give the offset in seconds.
          if (!long.TryParse(fields[1], out offset))
          {
              offset = filter.GetSettings().ThirdValue() * 60;
          }
          if (string.Compare(sourceName, StringTable.LookupString(130624236), true) == 0)
          {
              offset = filter.GetSettings().ThirdValue() * 60;
          }
          while ((line = reader.ReadLine()) != null)
          {
              fields = line.Split(new char[] { ',' });
              // A row needs exactly six non-empty comma-separated fields in the order timestamp,
              // close, high, low, open, volume; rows that fail a check or a parse are logged and
              // skipped.
              if (fields.Length != 6)
              {
                  Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658829), new object[] { line });
              }
              else if (string.IsNullOrEmpty(fields[0]) || string.IsNullOrEmpty(fields[1])
                  || string.IsNullOrEmpty(fields[2]) || string.IsNullOrEmpty(fields[3]) ||
                  string.IsNullOrEmpty(fields[4]) || string.IsNullOrEmpty(fields[5]))
              {
                  Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658852), new object[0]);
              }
              else
              {
                  long timestamp = 0L;
                  float close = 0f;
                  float high = 0f;
                  float low = 0f;
                  float open = 0f;
                  float volume = 0f;
                  if (!long.TryParse(fields[0], out timestamp))
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659281), new object[0]);
                  }
                  else if (!float.TryParse(fields[1], out close))
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659273), new object[0]);
                  }
                  else if (!float.TryParse(fields[2], out high))
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659299), new object[0]);
                  }
                  else if (!float.TryParse(fields[3], out low))
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659226), new object[0]);
                  }
                  else if (!float.TryParse(fields[4], out open))
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659250), new object[0]);
                  }
                  else if (!float.TryParse(fields[5], out volume))
                  {
                      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659157), new object[0]);
                  }
                  else
                  {
                      if (((((timestamp <= 0) || (close <= 0f)) || ((high <= 0f) || (low <= 0f))) || ((open <= 0f) || (volume < 0f))))
                      {
                          Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659150), new object[] { timestamp, close, high, low, open, volume });
                      }
                      // The timestamp is taken relative to baseTimestamp, shifted by offset, and
                      // added as seconds to baseTime; for example, a timestamp 3,600 above
                      // baseTimestamp with offset 0 gives baseTime plus one hour.
                      long seconds = ((timestamp - baseTimestamp) + offset);
                      DateTime barTime = baseTime.AddSeconds((double)seconds);
                      // Minute of day, for example 09:15 gives 555; the row is kept only when this
                      // lies between FirstValue and SecondValue inclusive.
                      int minuteOfDay = (barTime.Hour * 60) + barTime.Minute;
                      if ((minuteOfDay >= filter.GetSettings().FirstValue()) && (minuteOfDay <= filter.GetSettings().SecondValue()))
                      {
                          HistoryRecord item = new HistoryRecord();
                          // The requested symbol goes into the name and the source into the symbol
                          // slot; AggregateBars looks up its exchange filter by GetSymbol(), which
                          // is the same source key used here.
                          item.SetName(symbol);
                          item.SetSymbol(source);
                          item.SetClose(close);
                          item.SetDay((byte)barTime.Day);
                          item.SetHigh(high);
                          item.SetHour((byte)barTime.Hour);
                          item.SetLow((float)low);
                          item.SetSequence((ushort)0);
                          item.SetMillisecond((ushort)0);
                          item.SetMinute((byte)barTime.Minute);
                          item.SetMonth((byte)barTime.Month);
                          item.SetAverage(0f);
                          item.SetOpen(open);
                          item.SetSecond((byte)barTime.Second);
                          item.SetVolume(volume);
                          item.SetYear((ushort)barTime.Year);
                          // The token carries the normalized period, 60 or 300.
                          item.SetToken(period);
                          records.Add(item);
                      }
                  }
              }
          }               
    }
    catch (Exception exception)
    {
      Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130659096), new object[0]);
      Logger.LogExceptionWithMessage(StringTable.LookupString(130655463), exception);
    }
    finally
    {
      if (reader != null)
      {
        reader.Dispose();
      }
      if (File.Exists(tempFile))
      {
        File.Delete(tempFile);
      }
    }
    return records;
  }
}

/// <summary>
/// Tabbed container that owns the three settings pages, sends Enable, Apply and CancelSettings down
/// to them, and passes their DataChanged notices up to its own host.
/// </summary>
internal sealed class MainView : FormBase
{
  private IContainer components;
  private TabControl tabControl;
  private IWatchlistHost host;

  internal MainView(IWatchlistHost parent)
  {
    host = parent;
    InitializeComponent();
    InitPages();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
      components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    tabControl = new TabControl();
    this.SuspendLayout();
    tabControl.Dock = DockStyle.Fill;
    tabControl.Location = new Point(0, 0);
    tabControl.Name = StringTable.LookupString(130567134);
    tabControl.SelectedIndex = 0;
    tabControl.Size = new Size(264, 191);
    tabControl.TabIndex = 0;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.Controls.Add(tabControl);
    this.Name = StringTable.LookupString(130564125);
    this.Size = new Size(264, 191);
    this.ResumeLayout(false);
  }

  /// <summary>
  /// Same dispatch pattern as the pages: only UIInternal events are handled, and anything else
  /// returns null.
  /// </summary>
  public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
  {
      object localObject = null;
      
      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130564109), new object[] { kind });

      switch (kind)
      {
        case EventKind.UIInternal: localObject = HandleUiAction(action, data); break;
      }

      Logger.WriteMessage(LogLevel.EventProc, StringTable.LookupString(130564136), new object[] { kind });

      return localObject;
  }

  private object HandleUiAction(int action, object data)
  {
    object obj = null;
    switch ((ActionKind)action)
    {
      // DataChanged arrives from a page's OnDataChanged and is passed up with this view as sender
      // and the page's data unchanged; SaveSettings answers true without reaching the pages.
      case ActionKind.DataChanged: host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.DataChanged, this, data); break;
      case ActionKind.Enable: obj = ApplyPages(); break;
      case ActionKind.SaveSettings: obj = true; break;
      case ActionKind.Apply: obj = ApplyPages(); break;
      case ActionKind.CancelSettings: obj = ValidatePages(); break;
    }
    return obj;
  }

  /// <summary>
  /// Each page gets this view as its host, which is what routes its DataChanged back to
  /// HandleUiAction; the tabs are added as quote page, list editor, then symbol page.
  /// </summary>
  private void InitPages()
  {
    PageHost page = null;
    page = new PageHost(StringTable.LookupString(130564598), new QuoteTab(this));
    tabControl.TabPages.Add(page);
    page = new PageHost(StringTable.LookupString(130564578), new ItemListEditor(this));
    tabControl.TabPages.Add(page);
    page = new PageHost(StringTable.LookupString(130640259), new SymbolTab(this));
    tabControl.TabPages.Add(page);
  }

  private bool ValidatePages()
  {
    bool isValid = true;
    foreach (TabPage page in tabControl.TabPages)
    {
      PageHost pageHost = page as PageHost;
      if (pageHost == null)
      {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130564511), new object[0]);
        continue;
      }
      // Action code 4 is sent to each page and the reply is unboxed to bool, so every PageHost
      // must answer with a boolean; the loop stops at the first false. Tabs that are not PageHost
      // are logged and leave the result unchanged.
      isValid = (bool) pageHost.HandleFeedCommand(EventKind.UIInternal, 4, this, null);
      if (!isValid)
        break;
    }
    return isValid;
  }

  private bool ApplyPages()
  {
    foreach (TabPage page in tabControl.TabPages)
    {
      PageHost pageHost = page as PageHost;
      if (pageHost == null)
      {
        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130564511), new object[0]);
        continue;
      }
      // Action code 2 is sent to every page and the replies are ignored, so ApplyPages returns
      // true whatever the pages return.
      pageHost.HandleFeedCommand(EventKind.UIInternal, 2, this, null);
    }
    return true;
  }
}
