/*
 * Edits a two-column grid of field names and codes that is loaded from NameStore, extended with
 * any extra field names passed in at construction, and written back to NameStore on request. Grid
 * edits and row removals set a dirty flag and notify the host. The host later sends UIInternal
 * commands: Validate checks for repeated names or codes, and Apply or Save write the grid only
 * when it is dirty. The host reference is stored first because every grid change is reported back
 * to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// The field name and code mapping editor.
/// </summary>
internal sealed class MappingEditorForm : FormBase
{
    #region Fields

    /// <summary>
    /// Host that receives a Modified command, with this form as the input value, after every grid
    /// edit or row removal.
    /// </summary>
    private IWatchlistHost mainFormInstance;

    /// <summary>
    /// Set by every grid edit or row removal and cleared when DataGridViewEndEdit saves, so Apply
    /// and Save do not rewrite unchanged data.
    /// </summary>
    private bool isDirty;

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Panel panel1;

    private System.Windows.Forms.DataGridView dataGridView1;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// The constructor.
    /// </summary>
    /// <param name="mainFormInstance">The host instance</param>
    /// <param name="feedfieldn">the Feed Field</param>
    internal MappingEditorForm(IWatchlistHost mainFormInstance, object feedfieldn)
    {
        this.mainFormInstance = mainFormInstance;
        this.InitializeComponent();
        // Runs after InitializeComponent because it wires handlers to, and fills, the grid created
        // there.
        InitializeComponent2(feedfieldn);
        // Cleared last so that loading the initial rows never counts as an unsaved change.
        this.isDirty = false;
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    ///  Handles the commands sent by the host.
    /// </summary>
    public override object HandleFeedCommand(EventKind eventKind, int messageType, object sender, object inputValue)
    {
        object returnValue = null;

        Logger.WriteMessage(LogLevel.Internal, StringTable.LookupString(130567098), new object[] { eventKind });

        // Only UIInternal commands are acted on; any other kind returns null.
        switch (eventKind)
        {
            case EventKind.UIInternal:
                {
                    returnValue = this.OnParentInitialized(messageType, inputValue);
                    break;
                }
        }

        Logger.WriteMessage(LogLevel.Internal, StringTable.LookupString(130566989), new object[] { eventKind });

        return returnValue;
    }

    #endregion

    #region Methods
    private object OnParentInitialized(int messageType, object inputValue)
    {
        object returnValue = null;

        // messageType carries an ActionKind value; kinds not listed below return null.
        ActionKind tablecelltype = (ActionKind)messageType;

        switch (tablecelltype)
        {
            case ActionKind.Apply:
                {
                    // Apply and Save share one path, and both return true whether or not anything
                    // was written.
                    returnValue = this.DataGridViewEndEdit();
                    break;
                }

            case ActionKind.CanClose:
                {
                    // Closing is never refused, even with unsaved edits.
                    returnValue = true;
                    break;
                }

            case ActionKind.Save:
                {
                    returnValue = this.DataGridViewEndEdit();
                    break;
                }

            case ActionKind.Validate:
                {
                    // Returns false, after showing a message box, when two rows repeat a name or a
                    // code.
                    returnValue = this.DataGridViewCellEndEdit();
                    break;
                }
        }

        return returnValue;
    }

    private void InitializeComponent2(object feedfieldn)
    {
        this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
        this.dataGridView1.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);

        // Column 0 holds the field name and column 1 its code; the validation and save loops read
        // the cells by these indexes.
        this.dataGridView1.Columns.Add(StringTable.LookupString(130629304), StringTable.LookupString(130566935));
        this.dataGridView1.Columns.Add(StringTable.LookupString(130548948), StringTable.LookupString(130566916));
        this.dataGridView1.Columns[0].Width = 120;
        this.dataGridView1.Columns[1].Width = 120;

        // Stored pairs are added first, so they fill the top rows of the grid.
        List<ValueTriple> feedCodelist = NameStore.LoadRecords();
        
        foreach (ValueTriple data2 in feedCodelist)
        {
            DataGridViewRow row2 = new DataGridViewRow();
            row2.CreateCells(this.dataGridView1);
            row2.Cells[0].Value = data2.GetFirstValue();
            row2.Cells[1].Value = data2.GetSecondValue();
            this.dataGridView1.Rows.Add(row2);
        }

        {
            // Each extra field gets a row with only a name; its code cell stays null, so
            // validation and saving skip that row until a code is typed in.
            List<string> fields = feedfieldn as List<string>;
            if (fields != null)
            {
                foreach (string str in fields)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(this.dataGridView1);
                    row.Cells[0].Value = str;
                    this.dataGridView1.Rows.Add(row);
                }
            }
        }
    }

    private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
        // Passing a plain EventArgs binds to the EventArgs overload below, so a removal is handled
        // exactly like an edit.
        this.dataGridView1_CellEndEdit(this, new System.EventArgs());
    }

    private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        // A plain EventArgs selects the other overload rather than this method, so this call does
        // not recurse.
        this.dataGridView1_CellEndEdit(this, new System.EventArgs());
    }

    /// <summary>
    /// This method checks the grid for duplicate field names or codes.
    /// </summary>
    /// <returns>
    /// Boolean value.
    /// </returns>
    private bool DataGridViewCellEndEdit()
    {
        bool valid = true;
        string error = string.Empty;
        // Two maps, name to code and code to name, catch a repeat on either side.
        Hashtable mapColumnNamesToSettingsNames = new Hashtable();
        Hashtable feedfield = new Hashtable();

        foreach (DataGridViewRow cv in this.dataGridView1.Rows)
        {
            if (cv.Cells[0] != null && cv.Cells[0].Value != null && cv.Cells[1] != null && cv.Cells[1].Value != null)
            {
                // Uppercasing makes the check case-insensitive: rows ("Bid", "b1") and ("BID",
                // "x") collide on the name BID.
                string feildname = cv.Cells[0].Value.ToString().ToUpper();
                string feildcode = cv.Cells[1].Value.ToString().ToUpper();

                if (!string.IsNullOrEmpty(feildname) && !string.IsNullOrEmpty(feildcode))
                {
                    // Hashtable returns null for a missing key, so a non-null hit means the name
                    // or code was already seen; the loop stops at the first repeat.
                    if (feedfield[feildcode] != null || mapColumnNamesToSettingsNames[feildname] != null)
                    {
                        error = StringTable.LookupString(130566965);
                        break;
                    }

                    feedfield[feildcode] = feildname;
                    mapColumnNamesToSettingsNames[feildname] = feildcode;
                }
            }
        }

        if (error.Length > 0)
        {
            valid = false;
            MessageBox.Show(this, error, StringTable.LookupString(130554364), MessageBoxButtons.OK);
        }

        return valid;
    }

    /// <summary>
    /// This method saves the grid's field names and codes when they have changed.
    /// </summary>
    /// <returns>
    /// Boolean value.
    /// </returns>
    private bool DataGridViewEndEdit()
    {
        if (this.isDirty)
        {
            // Cleared before the list is built, so any later change sets it again and leads to the
            // next save.
            this.isDirty = false;
            List<ValueTriple> feedarray = new List<ValueTriple>();

            foreach (DataGridViewRow cv in this.dataGridView1.Rows)
            {
                // Rows with a null cell, such as the grid's empty new-entry row, are left out of
                // the saved list.
                if (cv.Cells[0] != null && cv.Cells[0].Value != null && cv.Cells[1] != null && cv.Cells[1].Value != null)
                {
                    string feildname = cv.Cells[0].Value.ToString().ToUpper();
                    string feildcode = cv.Cells[1].Value.ToString().ToUpper();
                    // The third value of each saved triple is always empty here.
                    string FXRate = string.Empty;

                    if (!string.IsNullOrEmpty(feildname) && !string.IsNullOrEmpty(feildcode))
                    {
                        ValueTriple cb = new ValueTriple(feildname, feildcode, FXRate);
                        feedarray.Add(cb);
                    }
                }
            }

            // One call receives every complete row in grid order, with names and codes uppercased.
            NameStore.SaveRecords(feedarray);
        }

        return true;
    }

    /// <summary>
    /// this method get called after changes in the editor's Grid.
    /// </summary>
    /// <param name="sender">
    /// The event source.
    /// </param>
    /// <param name="e">
    /// It is Event Data.
    /// </param>
    private void dataGridView1_CellEndEdit(object sender, System.EventArgs e)
    {
        this.isDirty = true;
        // The sender passed here is the form itself, and it goes to the host as the input value of
        // the Modified command.
        this.mainFormInstance.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    /// true if managed resources should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out a panel that fills the form and a grid that fills the panel, both 406 by 266.
    /// </summary>
    private void InitializeComponent()
    {
        this.panel1 = new System.Windows.Forms.Panel();
        this.dataGridView1 = new System.Windows.Forms.DataGridView();

        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
        this.SuspendLayout();

        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.dataGridView1);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel1.Location = new System.Drawing.Point(0, 0);
        this.panel1.Name = StringTable.LookupString(130621804);
        this.panel1.Size = new System.Drawing.Size(406, 266);
        this.panel1.TabIndex = 1;

        // 
        // dataGridView1
        // 
        this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataGridView1.Location = new System.Drawing.Point(0, 0);
        this.dataGridView1.Name = StringTable.LookupString(130550543);
        this.dataGridView1.Size = new System.Drawing.Size(406, 266);
        this.dataGridView1.TabIndex = 0;

        // 
        // Mapping Editor
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel1);
        this.Name = StringTable.LookupString(130621765);
        this.Size = new System.Drawing.Size(406, 266);
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
        this.ResumeLayout(false);
    }
    #endregion
}
