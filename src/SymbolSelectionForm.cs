/*
 * Lets the user pick which symbols belong to a named section for one market segment, and saves
 * them through SymbolStore. The constructor builds the controls, then loads the licence state, the
 * segment's available symbols (the ticked list on the left) and its sections (the combo box), and
 * only after that turns on change tracking. Ticking an available symbol mirrors it into the
 * current list, up to a per-segment cap, and each user edit marks the form changed and asks the
 * host to reload. The host then drives validation and saving through HandleFeedCommand, and
 * SaveChanges writes the current list only when something changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


#region SymbolSelectionForm 
internal sealed class SymbolSelectionForm : FormBase
{
    #region Member Variables
    private IWatchlistHost m_host;
    /// <summary>
    /// Changed flag. EnforceDataIsComplete sets it; a write clears it, and so does switching,
    /// creating or deleting a section. SaveChanges writes only while it is true.
    /// </summary>
    private bool mchanges;
    /// <summary>
    /// Segment chosen by the caller. SymbolSelectionForm_Load maps it to m_productType and to the
    /// list code sent to the main form, and it also selects the tick cap.
    /// </summary>
    private EntryKind m_rateselector;
    /// <summary>
    /// Set during loading when the registration info carries the Trial flag; it can replace the
    /// tick cap in availablesymlist_ItemCheck.
    /// </summary>
    private bool m_trailVersion;
    /// <summary>
    /// Starts false and becomes true only at the end of the constructor, so ticks made while
    /// loading neither mark changes nor notify the host.
    /// </summary>
    private bool enableItemCheckEvents;

    /// <summary>
    /// Stays INVALID if the segment matches none of the branches in SymbolSelectionForm_Load.
    /// </summary>
    private InstrumentType m_productType = InstrumentType.INVALID;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ListView availablesymlist;
    private System.Windows.Forms.ListView currentsymlist;
    private System.Windows.Forms.Label availablelabel;
    private System.Windows.Forms.Label currentlabel;
    private System.Windows.Forms.ColumnHeader availableheader;
    private System.Windows.Forms.ColumnHeader currentheader;
    private System.Windows.Forms.Button deletebutton;
    private System.Windows.Forms.Button removeallbutton;
    private System.Windows.Forms.Label sectionlabel;
    private System.Windows.Forms.Button deletesecbutton;
    private System.Windows.Forms.Button newsecbutton;
    private System.Windows.Forms.ComboBox sectionscombo;

    #endregion
        
    #region Constructor
    internal SymbolSelectionForm(IWatchlistHost host, EntryKind rateselector)
    {

        InitializeComponent();

        m_host = host;
        m_rateselector = rateselector;
        // Loading runs before enableItemCheckEvents is set, and mchanges is reset afterwards, so
        // the initial fill counts as no change.
        SymbolSelectionForm_Load();
        mchanges = false;
        enableItemCheckEvents = true;
    }

    #endregion
    
    #region Implementations


    /// <summary>
    /// Only UIInternal commands are answered; any other kind returns null.
    /// </summary>
    public override object HandleFeedCommand(EventKind type, int internalcode, object sender, object data)
    {
        object result = null;
        EventKind eventtype = type;
        switch (eventtype)
        {
            case EventKind.UIInternal:
                result = HandleUIInternal(internalcode, data);
                break;
        }
        return result;
    }

    /// <summary>
    /// Maps the host's action code to a result. Capture and save both go through SaveChanges, the
    /// registration query answers true, and validation goes to ValidateChanges; unknown codes give
    /// null.
    /// </summary>
    private object HandleUIInternal(int subtype, object o1)
    {
        object result = null;
        ActionKind intypes = (ActionKind)subtype;
        switch (intypes)
        {
            case ActionKind.STCAPTURECHANGES:
                result = SaveChanges();
                break;
            case ActionKind.STISREGISTERED:
                result = true;
                break;
            case ActionKind.STSAVECHANGES:
                result = SaveChanges();
                break;
            case ActionKind.STVALIDATE:
                result = ValidateChanges();
                break;
        }
        return result;
    }

    // Load the settings data
    private void SymbolSelectionForm_Load() 
    {
        QuoteSettings GetResult=null;
        Object response = null;
        // Keeps asking the main form until it returns QuoteSettings; any other reply, including
        // null, causes another request.
        while (GetResult == null)
        {
            response = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
            GetResult = response as QuoteSettings;
        }

        if (GetResult != null)
        {
            EntryKind systemlicence = GetResult.GetProvider();
            // Trial is tested as a bit, so it counts even when other flags are set with it.
            if ((systemlicence & EntryKind.Trial) == EntryKind.Trial)
                m_trailVersion = true;
            
        }

        
        // Clear also removes the columns, so the single column is added back after it.
        availablesymlist.Clear();
        availablesymlist.Columns.Add(StringTable.LookupString(130629304), 220, HorizontalAlignment.Left);

        currentsymlist.Clear();
        currentsymlist.Columns.Add(StringTable.LookupString(130629304), 220,HorizontalAlignment.Left);

        // Each segment sends its own list code (0 through 6) to the main form; a segment that
        // matches no branch leaves alist null and the available list empty.
        List<string> alist = null;
        if (EntryKind.MCXDirect == m_rateselector)
        {
            m_productType = InstrumentType.COMMODITY;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 0, this, null) as List<string>;
        }
        else if(EntryKind.FnODirect == m_rateselector)
        {
            m_productType = InstrumentType.FNO;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 1, this, null) as List<string>;
        }
        else if (EntryKind.NCDEXDirect == m_rateselector)
        {
            m_productType = InstrumentType.NCDEX;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 2, this, null) as List<string>;
        }
        else if (EntryKind.CurrencyDer == m_rateselector)
        {
            m_productType = InstrumentType.CD;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 3, this, null) as List<string>;
        }
        else if (EntryKind.Equity == m_rateselector)
        {
            m_productType = InstrumentType.EQUITY;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 4, this, null) as List<string>;
        }
        else if (EntryKind.Forex == m_rateselector)
        {
            m_productType = InstrumentType.FX;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 5, this, null) as List<string>;
        }
        else if (EntryKind.Yahoo == m_rateselector)
        {
            m_productType = InstrumentType.WO;
            alist = EventRouter.CallMainForm(EventKind.GetAvailableSymbolList, 6, this, null) as List<string>;
        }

        // Only the first entry is read. It holds all available symbols as one comma-separated
        // string, so "A,,B" yields the items A and B, and the empty piece is skipped.
        if (alist != null && alist.Count > 0 && null != alist[0])
        {
            string s = alist[0];
            string []strlist = s.Split(new char[] { ',' });
            foreach (string str in strlist)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    ListViewItem item = new ListViewItem(str);
                    
                    availablesymlist.Items.Add(item);
                }
            }
            
        }
        currentsymlist.HeaderStyle = ColumnHeaderStyle.None;
        availablesymlist.HeaderStyle = ColumnHeaderStyle.None;

        // These ticks are set before the ItemCheck handler is attached, so they do not fill the
        // current list. The combo_SelectedIndexChanged call below unticks every item and then
        // applies the chosen section's ticks instead.
        List<string> secs = SymbolStore.GetSymbolsBySegment(m_productType);
        if (secs!=null && secs.Count>0)
        {
            foreach(string str in secs)
            {
                foreach(ListViewItem item in availablesymlist.Items)
                {
                    // The comparison ignores case, so a stored "abc" ticks an item shown as "ABC".
                    if (string.Compare(str, item.Text,true) == 0 )
                    {
                        item.Checked = true;
                    }
                }
            }   
        }
       

        // A segment with no sections gets one named Desktop, made the default, before the names
        // are read again.
        List<string> l_secsections = SymbolStore.ReadSymbolNames(m_productType);
        if (l_secsections == null || l_secsections.Count == 0)
        { 
            SymbolStore.ClearSymbols(m_productType, "Desktop");
            SymbolStore.SetDefaultSymbol(m_productType, "Desktop");
            l_secsections = SymbolStore.ReadSymbolNames(m_productType); 
        }

        foreach (string str in l_secsections)
        {
            sectionscombo.Items.Add(str);
        }

        // With no stored default, the first section becomes the default and is persisted.
        string cursec = SymbolStore.GetDefaultSymbol(m_productType);
        if( string.IsNullOrEmpty( cursec))
        {
            SymbolStore.SetDefaultSymbol(m_productType, l_secsections[0]);
            cursec = l_secsections[0];
        }
        sectionscombo.SelectedItem = cursec;
        // The check handler is attached first, so the section's ticks below fill the current list;
        // enableItemCheckEvents is still false, so they set no change flag and send no reload. The
        // combo handler is attached after the direct call.
        availablesymlist.ItemCheck += new ItemCheckEventHandler(availablesymlist_ItemCheck);
        combo_SelectedIndexChanged(this, new EventArgs());

        sectionscombo.SelectedIndexChanged +=new EventHandler(combo_SelectedIndexChanged);
	}

    /// <summary>
    /// Runs before the tick changes, so setting NewValue back to Unchecked vetoes it. A new tick
    /// adds a fresh item to the current list and keeps it in the available item's Tag. An untick
    /// removes whatever Tag holds and then clears Tag, which keeps the two lists paired.
    /// </summary>
    private void availablesymlist_ItemCheck(Object sender, ItemCheckEventArgs args)
    {
        // Cap on how many symbols the current list may hold for this segment.
        int allowed = ClientTag.GetIntervalFor(m_rateselector);

        ListViewItem item = availablesymlist.Items[args.Index];


        String info = null;

        // For a trial licence with either of these two product ids, the cap is fixed at 10 and the
        // segment value is ignored.
        if (m_trailVersion && (ClientTag.ProductId == 65 || ClientTag.ProductId == 52))
        {
            allowed = 10;
            info = string.Format(StringTable.LookupString(130572648), allowed);
        }
        else
        {
            info = "Personal ID version can only have upto " + allowed.ToString() + " security representation";
        }


        if (args.NewValue == CheckState.Checked)
        {
                    // The count is checked before adding, so with a cap of 10 and 10 symbols
                    // already listed, the eleventh tick is refused with a message.
                    if (currentsymlist.Items.Count >= allowed)
                    {
                        MessageBox.Show(info, StringTable.LookupString(130553758));
                        args.NewValue = CheckState.Unchecked;
                    }
                    else
                    {
                        ListViewItem l_item = new ListViewItem(item.Text);

                        item.Tag = l_item;
                        currentsymlist.Items.Add(l_item);
                    }
        }
        else
        {
            ListViewItem l_item = item.Tag as ListViewItem;
            if (l_item != null)
            {
                currentsymlist.Items.Remove(l_item);
            }
            item.Tag = null;
        }

        // Runs for ticks and unticks, refused ticks included, so the form is marked changed
        // whenever events are enabled.
        EnforceDataIsComplete(this, new EventArgs());

        
    }

    private Boolean ValidateChanges()
    {
        Boolean IsValid = true;
        String info = String.Empty;

        if (info.Length > 0)
        {
            IsValid = false;

            MessageBox.Show(this, info, StringTable.LookupString(130553790), MessageBoxButtons.OK);
        }
        return IsValid;
    }

    /// <summary>
    /// Collects the text of currentsymlist.Items in collection order and hands it to SymbolStore.
    /// It returns true whether or not anything was written.
    /// </summary>
    private Boolean SaveChanges()
    {
        if (mchanges )
        {

            List<string> syms = new List<string>();


            foreach (ListViewItem item in currentsymlist.Items)
            {
                syms.Add(item.Text);
            }

            SymbolStore.WriteSymbols(m_productType, syms);
            mchanges = false;
        }

        return true ;
    }

    /// <summary>
    /// Marks the form changed and asks the host to reload its connections, passing the original
    /// sender along. It does nothing while enableItemCheckEvents is false.
    /// </summary>
    private void EnforceDataIsComplete(object sender, EventArgs e) 
    {
       if (enableItemCheckEvents)
       {
           mchanges = true;
           m_host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.STRELOADCONNECTIONS, this, sender);
       }
    }

    private void delete_Click(object sender, EventArgs e)
    {
        // The change is flagged only when something is selected.
        if (currentsymlist.SelectedItems.Count > 0)
        {
            EnforceDataIsComplete(sender, e);
        }

        // The selected items are copied first, because removing them would change the
        // SelectedItems collection being walked.
        List<ListViewItem> l_items = new List<ListViewItem>();
        foreach(ListViewItem item in currentsymlist.SelectedItems)
        {
            l_items.Add(item);
        }

        foreach (ListViewItem item in l_items)
        {
            currentsymlist.Items.Remove(item);
            // FindItemWithText returns the first available item whose text begins with the removed
            // name. Unticking it fires availablesymlist_ItemCheck, which drops that item's Tag.
            ListViewItem itemx = availablesymlist.FindItemWithText(item.Text);
            if (itemx != null)
                itemx.Checked = false;
        }

    }

    private void removeall_Click(object sender, EventArgs e)
    {
        // Each untick goes through availablesymlist_ItemCheck, which removes the paired current
        // item, so the loop empties the current list.
        foreach (ListViewItem item in availablesymlist.Items)
        {
            item.Checked = false;
        }
        EnforceDataIsComplete(sender, e);
    }
    private void newsec_Click(object sender, EventArgs e)
    {
        NameInputDialog input = new NameInputDialog("Add section", "Section name:", false);
        input.ShowDialog();
        if ( input.IsCancelled())
            return;
        string section = input.GetInput();

        List<string> secs = SymbolStore.ReadSymbolNames(m_productType);
        // Names are compared without regard to case, so "Desk" and "desk" count as the same
        // section.
        foreach(string s in secs)
        {
            if( string.Compare(s,section,true)==0)
            {
                MessageBox.Show("Given section name must be unique");
                return;
            }
        }

        // The new section starts empty and is saved and made the default right away, so nothing is
        // pending.
        mchanges = false;

        SymbolStore.WriteSymbolsTo(m_productType, section, new List<string>());
        SymbolStore.SetDefaultSymbol(m_productType, section);
        sectionscombo.Items.Add(section);
        // Selecting the new entry raises combo_SelectedIndexChanged, which loads the empty section
        // and unticks all available items.
        sectionscombo.SelectedItem = section;
        currentsymlist.Items.Clear();
        
    }

    private void deletesec_Click(object sender, EventArgs e)
    {
        bool validop= false;
        if (sectionscombo.SelectedItem == null)
            return;

        // The last remaining section cannot be deleted.
        if (sectionscombo.Items.Count <= 1)
        {
            MessageBox.Show("Personal ID requires atleast one section", StringTable.LookupString(130620167));
            return;
        }
        string secname = sectionscombo.SelectedItem.ToString();
        if (string.IsNullOrEmpty(secname))
            return;

        if (MessageBox.Show("Are sure that want to remove " + secname, "Are you sure", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            return;

        // The combo box changes only when SymbolStore reports that the removal succeeded.
        validop = SymbolStore.RemoveSymbol(m_productType, secname);

        if (!validop)
            return;

        mchanges = false;
        sectionscombo.Items.Remove(sectionscombo.SelectedItem);
        // Selecting index 0 raises combo_SelectedIndexChanged, which makes that section the
        // default and loads its symbols.
        sectionscombo.SelectedIndex = 0;

        mchanges = false;
    }

    /// <summary>
    /// Also called directly at the end of loading. It makes the chosen section the default, unticks
    /// every available symbol, then ticks those stored for the section. Each tick change passes
    /// through availablesymlist_ItemCheck, which rebuilds the current list, and once events are
    /// enabled that handler sets mchanges again. Stored names with no matching available item are
    /// skipped.
    /// </summary>
    private void combo_SelectedIndexChanged(object sender, EventArgs e)
    {
        mchanges = false;

        string secname = null;
        if (sectionscombo.SelectedItem == null)
            return;
        secname = sectionscombo.SelectedItem.ToString();
        if (string.IsNullOrEmpty(secname))
            return;

        SymbolStore.SetDefaultSymbol(m_productType, secname);

        currentsymlist.Items.Clear();
        foreach (ListViewItem item in availablesymlist.Items)
        {
            item.Checked = false;
        }

        List<string> curset = SymbolStore.ReadSymbols(m_productType, secname);
        foreach (string str in curset)
        {
            ListViewItem item = null;
            foreach (ListViewItem item1 in availablesymlist.Items)
            {
                if (string.Compare(item1.Text, str, true) == 0)
                {
                    item = item1;
                    break;
                }
            }
            if (item != null)
                item.Checked = true;
        }
    }
    #endregion
    #region Event Handlers

	private void currentsymlist_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Delete is enabled only while the current list has a selection.
		if( currentsymlist.SelectedItems.Count>0)
		{
			deletebutton.Enabled = true;
			return;
		}
		deletebutton.Enabled = false;
	}

	#endregion

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.availablesymlist = new System.Windows.Forms.ListView();
        this.availableheader = new System.Windows.Forms.ColumnHeader();
        this.currentsymlist = new System.Windows.Forms.ListView();
        this.currentheader = new System.Windows.Forms.ColumnHeader();
        this.availablelabel = new System.Windows.Forms.Label();
        this.currentlabel = new System.Windows.Forms.Label();
        this.deletebutton = new System.Windows.Forms.Button();
        this.removeallbutton = new System.Windows.Forms.Button();
        this.sectionlabel = new System.Windows.Forms.Label();
        this.deletesecbutton = new System.Windows.Forms.Button();
        this.newsecbutton = new System.Windows.Forms.Button();
        this.sectionscombo = new System.Windows.Forms.ComboBox();
        this.SuspendLayout();
        // 
        // availablesymlist
        // 
        this.availablesymlist.CheckBoxes = true;
        this.availablesymlist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.availableheader});
        this.availablesymlist.Location = new System.Drawing.Point(3, 31);
        this.availablesymlist.Name = StringTable.LookupString(130574612);
        this.availablesymlist.Size = new System.Drawing.Size(208, 270);
        this.availablesymlist.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.availablesymlist.TabIndex = 0;
        this.availablesymlist.UseCompatibleStateImageBehavior = false;
        this.availablesymlist.View = System.Windows.Forms.View.Details;
        // 
        // availableheader
        // 
        this.availableheader.Text = StringTable.LookupString(130629304);
        this.availableheader.Width = 190;
        // 
        // currentsymlist
        // 
        this.currentsymlist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.currentheader});
        this.currentsymlist.Location = new System.Drawing.Point(212, 31);
        this.currentsymlist.Name = StringTable.LookupString(130572602);
        this.currentsymlist.Size = new System.Drawing.Size(187, 270);
        this.currentsymlist.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.currentsymlist.TabIndex = 0;
        this.currentsymlist.UseCompatibleStateImageBehavior = false;
        this.currentsymlist.View = System.Windows.Forms.View.Details;
        this.currentsymlist.SelectedIndexChanged += new System.EventHandler(this.currentsymlist_SelectedIndexChanged);
        // 
        // currentheader
        // 
        this.currentheader.Text = StringTable.LookupString(130629304);
        this.currentheader.Width = 175;
        // 
        // availablelabel
        // 
        this.availablelabel.AutoSize = true;
        this.availablelabel.Location = new System.Drawing.Point(7, 12);
        this.availablelabel.Name = StringTable.LookupString(130573012);
        this.availablelabel.Size = new System.Drawing.Size(79, 13);
        this.availablelabel.TabIndex = 1;
        this.availablelabel.Text = StringTable.LookupString(130573005);
        // 
        // currentlabel
        // 
        this.currentlabel.AutoSize = true;
        this.currentlabel.Location = new System.Drawing.Point(211, 12);
        this.currentlabel.Name = StringTable.LookupString(130615258);
        this.currentlabel.Size = new System.Drawing.Size(88, 13);
        this.currentlabel.TabIndex = 1;
        this.currentlabel.Text = StringTable.LookupString(130573048);
        // 
        // deletebutton
        // 
        this.deletebutton.Enabled = false;
        this.deletebutton.Location = new System.Drawing.Point(305, 7);
        this.deletebutton.Name = StringTable.LookupString(130572944);
        this.deletebutton.Size = new System.Drawing.Size(60, 23);
        this.deletebutton.TabIndex = 3;
        this.deletebutton.Text = StringTable.LookupString(130645353);
        this.deletebutton.UseVisualStyleBackColor = true;
        this.deletebutton.Click += new System.EventHandler(this.delete_Click);
        // 
        // removeallbutton
        // 
        this.removeallbutton.Location = new System.Drawing.Point(84, 7);
        this.removeallbutton.Name = StringTable.LookupString(130575095);
        this.removeallbutton.Size = new System.Drawing.Size(73, 23);
        this.removeallbutton.TabIndex = 4;
        this.removeallbutton.Text = StringTable.LookupString(130575066);
        this.removeallbutton.UseVisualStyleBackColor = true;
        this.removeallbutton.Click += new System.EventHandler(this.removeall_Click);
        // 
        // sectionlabel
        // 
        this.sectionlabel.AutoSize = true;
        this.sectionlabel.Location = new System.Drawing.Point(402, 31);
        this.sectionlabel.Name = StringTable.LookupString(130615198);
        this.sectionlabel.Size = new System.Drawing.Size(72, 13);
        this.sectionlabel.TabIndex = 12;
        this.sectionlabel.Text = StringTable.LookupString(130575073);
        // 
        // deletesecbutton
        // 
        this.deletesecbutton.Location = new System.Drawing.Point(400, 94);
        this.deletesecbutton.Name = StringTable.LookupString(130574994);
        this.deletesecbutton.Size = new System.Drawing.Size(88, 23);
        this.deletesecbutton.TabIndex = 11;
        this.deletesecbutton.Text = StringTable.LookupString(130575029);
        this.deletesecbutton.UseVisualStyleBackColor = true;
        this.deletesecbutton.Click += new System.EventHandler(this.deletesec_Click);
        // 
        // newsecbutton
        // 
        this.newsecbutton.Location = new System.Drawing.Point(400, 72);
        this.newsecbutton.Name = StringTable.LookupString(130575014);
        this.newsecbutton.Size = new System.Drawing.Size(88, 23);
        this.newsecbutton.TabIndex = 10;
        this.newsecbutton.Text = StringTable.LookupString(130574940);
        this.newsecbutton.UseVisualStyleBackColor = true;
        this.newsecbutton.Click += new System.EventHandler(this.newsec_Click);
        // 
        // sectionscombo
        // 
        this.sectionscombo.FormattingEnabled = true;
        this.sectionscombo.Location = new System.Drawing.Point(401, 49);
        this.sectionscombo.Name = StringTable.LookupString(130574924);
        this.sectionscombo.Size = new System.Drawing.Size(87, 21);
        this.sectionscombo.TabIndex = 9;
        // 
        // SymbolSelectionForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.sectionlabel);
        this.Controls.Add(this.deletesecbutton);
        this.Controls.Add(this.newsecbutton);
        this.Controls.Add(this.sectionscombo);
        this.Controls.Add(this.removeallbutton);
        this.Controls.Add(this.deletebutton);
        this.Controls.Add(this.currentlabel);
        this.Controls.Add(this.availablelabel);
        this.Controls.Add(this.currentsymlist);
        this.Controls.Add(this.availablesymlist);
        this.Name = StringTable.LookupString(130572928);
        this.Size = new System.Drawing.Size(494, 306);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

#endregion
