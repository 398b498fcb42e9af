/*
 * Edits named lists of items kept in NameStore, showing one list at a time as rows of a
 * single-column grid, with a combo box to pick, create or delete lists. Each grid edit, and most
 * other changes, sets _dirty and reports ActionKind.Modified to the host. The host's Ok and Apply
 * commands call SaveItems, which writes the grid to the selected list only while _dirty is set.
 * Switching lists or creating one while _dirty is set asks before dropping the edits. _currentName
 * holds the list shown in the grid, so a selection change can be undone or skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ItemListEditor : FormBase
{
	private IWatchlistHost _host;
	private bool _dirty;
	private string _currentName;
	private bool _loaded;
	private IContainer components;

	private Panel buttonPanel;
	private Button deleteButton;
	private Button editButton;
	private Button newButton;
	private ComboBox nameCombo;
	private Label nameLabel;
	private Panel gridPanel;
	private DataGridView itemGrid;

	internal ItemListEditor(IWatchlistHost host)
	{
		_host = host;

		InitializeComponent();

		LoadLists();

		// This is cleared again after loading, and the grid handlers are attached only below, so
		// the rows that LoadLists adds do not count as edits.
		_dirty = false;

		itemGrid.CellEndEdit += new
			DataGridViewCellEventHandler(OnCellEndEdit);
		itemGrid.RowsRemoved += new
			DataGridViewRowsRemovedEventHandler(OnRowsRemoved);
	}

	public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
	{
		object result = null;
		string enterMessage = StringTable.LookupString(130564421);
		object[] enterArgs = new object[1];
		enterArgs[0] = kind;
		Logger.WriteMessage(LogLevel.Debug, enterMessage, enterArgs);

		if (kind == EventKind.UIInternal)
		{
			result = HandleAction(action, data);
		}

		string exitMessage = StringTable.LookupString(130564450);
		object[] exitArgs = new object[1];
		exitArgs[0] = kind;
		Logger.WriteMessage(LogLevel.Debug, exitMessage, exitArgs);

		return result;
	}

	private object HandleAction(int action, object data)
	{
		object result = null;
		ActionKind actionKind = (ActionKind)action;

		switch (actionKind)
		{
			case ActionKind.Ok:
				result = SaveItems();
				break;

			case ActionKind.Cancel:
				result = true;
				break;

			case ActionKind.Apply:
				result = SaveItems();
				break;

			case ActionKind.Validate:
				result = ValidateInput();
				break;
		}
		return result;
	}

	private void OnRowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
	{
		OnChanged(this, new EventArgs());
	}

	private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
	{
		OnChanged(this, new EventArgs());
	}

	private void LoadLists()
	{
		itemGrid.Columns.Add(StringTable.LookupString(130629304), StringTable.LookupString(130629304));
		itemGrid.Columns[0].Width = 245;

		string current = NameStore.GetDefaultName();
		List<string> names = NameStore.ListNames();

		foreach (string name in names)
		{
			nameCombo.Items.Add(name);
		}

		// If no default name is stored or no lists exist, the first stored list becomes the
		// default. If there are none at all, a new list with a fixed name is created and made the
		// default.
		if (string.IsNullOrEmpty(current) || names == null || names.Count == 0)
		{
			if (names.Count > 0)
			{
				current = names[0];
			}
			else
			{
				current = StringTable.LookupString(130564362);
				NameStore.AddName(current);
				nameCombo.Items.Add(current);
			}

			NameStore.SetDefaultName(current);

			// _currentName is set before the selection, so the SelectedIndexChanged this raises
			// finds the same name in OnNameChanged and returns without reloading.
			_currentName = current;
			nameCombo.SelectedItem = current;
		}
		else
		{
			_currentName = current;
			nameCombo.SelectedItem = current;
		}

		List<string> items = NameStore.LoadSectionValues(current);
		if (items != null && items.Count > 0)
		{
			for (int index = 0; index < items.Count; index++)
			{
				DataGridViewRow row = new DataGridViewRow();
				string item = items[index];
				row.CreateCells(itemGrid);
				row.Cells[0].Value = item;
				itemGrid.Rows.Add(row);
			}
		}

		_loaded = true;
	}

	private bool ValidateInput()
	{
		bool valid = true;
		string message = string.Empty;

		string name = Convert.ToString(nameCombo.SelectedItem);
		if (string.IsNullOrEmpty(name))
		{
			message += StringTable.LookupString(130564408);
		}

		if (message.Length > 0)
		{
			valid = false;
			MessageBox.Show(this, message, StringTable.LookupString(130554364),
				MessageBoxButtons.OK);
		}

		return valid;
	}

	private bool SaveItems()
	{
		if (_dirty && nameCombo.SelectedItem != null)
		{
			string name = nameCombo.SelectedItem.ToString();
			if (!string.IsNullOrEmpty(name))
			{
				List<string> items = new List<string>();
				Hashtable seen = new Hashtable();
				foreach (DataGridViewRow row in itemGrid.Rows)
				{
					if (row.Cells[0] != null && row.Cells[0].Value != null)
					{
						// Values are trimmed and upper-cased before the duplicate check, so " abc"
						// and "ABC" are saved once, as "ABC", in first-seen order. Empty cells are
						// dropped.
						string value = row.Cells[0].Value.
							ToString().Trim().ToUpper();
						if (!string.IsNullOrEmpty(value) && seen[value] == null)
						{
							items.Add(value);
							seen[value] = value;
						}
					}
				}
				NameStore.SetDefaultName(name);
				NameStore.ReplaceSectionValues(name, items);
				_dirty = false;
			}
		}
		// Returns true even when nothing was written, so Ok and Apply never fail here.
		return true;
	}

	private void OnChanged(object sender, EventArgs e)
	{
		_dirty = true;
		_host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}

	private void OnDeleteClick(object sender, EventArgs e)
	{
		if (nameCombo.SelectedItem == null)
		{
			return;
		}

		// The last remaining list cannot be deleted, so a selection is left after every delete.
		if (nameCombo.Items.Count <= 1)
		{
			MessageBox.Show(StringTable.LookupString(130574505),
				StringTable.LookupString(130620167));
			return;
		}

		string name = nameCombo.SelectedItem.ToString();
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		if (MessageBox.Show(StringTable.LookupString(130574410) + name,
			StringTable.LookupString(130574456), MessageBoxButtons.OKCancel) ==
			System.Windows.Forms.DialogResult.Cancel)
		{
			return;
		}

		NameStore.RemoveName(name);

		nameCombo.Items.Remove(nameCombo.SelectedItem);
		// Clearing _dirty before selecting index 0 lets OnNameChanged load the first list without
		// asking to discard the deleted list's edits.
		_dirty = false;
		nameCombo.SelectedIndex = 0;
	}

	private void OnNewClick(object sender, EventArgs e)
	{
		if (_dirty && MessageBox.Show(StringTable.LookupString(130564824),
			StringTable.LookupString(130564758), MessageBoxButtons.OKCancel) ==
			System.Windows.Forms.DialogResult.Cancel)
		{
			return;
		}

		NameInputDialog dialog = new NameInputDialog(StringTable.LookupString(130574559),
			StringTable.LookupString(130574582), false);
		dialog.ShowDialog();
		if (dialog.IsCancelled())
		{
			return;
		}

		string name = dialog.GetInput();
		List<string> names = NameStore.ListNames();
		foreach (string existing in names)
		{
			// Names are compared ignoring case, so a new name that differs from an existing one
			// only in case is refused.
			if (string.Compare(existing, name, true) == 0)
			{
				MessageBox.Show(StringTable.LookupString(130574573));
				return;
			}
		}

		NameStore.AddName(name);
		nameCombo.Items.Add(name);
		// The user has agreed to discard the edits, so the selection change does not ask again. It
		// loads the new, empty list and marks the editor changed.
		_dirty = false;
		nameCombo.SelectedItem = name;
		_currentName = name;

		// A new list starts with an empty grid.
		itemGrid.Rows.Clear();
	}

	private void OnNameChanged(object sender, EventArgs e)
	{
		if (_dirty && MessageBox.Show(StringTable.LookupString(130564824),
			StringTable.LookupString(130564758), MessageBoxButtons.OKCancel) ==
			System.Windows.Forms.DialogResult.Cancel)
		{
			// If the user cancels the switch, the previous list is selected again. This raises
			// OnNameChanged once more, which, with _dirty off meanwhile, asks nothing and returns
			// early because the name matches _currentName.
			_dirty = false;
			nameCombo.SelectedItem = _currentName;
			_dirty = true;
			return;
		}

		_dirty = false;

		string name = null;
		if (nameCombo.SelectedItem == null)
		{
			return;
		}

		name = nameCombo.SelectedItem.ToString();
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		// Selecting the list already shown does nothing further. This is where the re-selection in
		// the cancel branch and the selection made in LoadLists end, with _dirty left off.
		if (string.Compare(_currentName, name, true) == 0)
		{
			return;
		}
		// Switching lists counts as a change, so a later Ok or Apply writes the newly loaded list
		// and makes it the default name.
		_dirty = true;
		_currentName = name;

		List<string> items = NameStore.LoadSectionValues(name);

		itemGrid.Rows.Clear();
		foreach (string item in items)
		{
			DataGridViewRow row = new DataGridViewRow();
			row.CreateCells(itemGrid);
			row.Cells[0].Value = item;
			itemGrid.Rows.Add(row);
		}

		if (_loaded)
		{
			_host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, null);
		}
	}

	private void OnEditClick(object sender, EventArgs e)
	{
		ItemEditorDialog dialog = new ItemEditorDialog();
		List<string> items = new List<string>();
		foreach (DataGridViewRow row in itemGrid.Rows)
		{
			if (row.Cells[0] != null && row.Cells[0].Value != null)
			{
				string value = row.Cells[0].Value.ToString();
				if (!string.IsNullOrEmpty(value))
				{
					items.Add(value);
				}
			}
		}
		dialog.WriteLines(items);

		dialog.Location = new System.Drawing.
		Point(this.Location.X, this.Location.Y);

		if (dialog.ShowDialog() == DialogResult.
			Cancel)
		{
			return;
		}

		// The dialog's lines replace the grid rows as they are. Trimming, upper-casing and
		// removing duplicates happen only on save.
		items = dialog.ReadLines();

		itemGrid.Rows.Clear();
		ExchangeRegistry.Reset();
		foreach (string item in items)
		{
			DataGridViewRow row = new DataGridViewRow();
			row.CreateCells(itemGrid);
			row.Cells[0].Value = item;
			itemGrid.Rows.Add(row);
		}
		_dirty = true;
		_host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.Modified, this, sender);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		buttonPanel = new System.Windows.Forms.Panel();
		deleteButton = new System.Windows.Forms.Button();
		editButton = new System.Windows.Forms.Button();
		newButton = new System.Windows.Forms.Button();
		nameCombo = new System.Windows.Forms.ComboBox();
		nameLabel = new System.Windows.Forms.Label();
		gridPanel = new System.Windows.Forms.Panel();
		itemGrid = new System.Windows.Forms.DataGridView();

		this.buttonPanel.SuspendLayout();
		this.gridPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.
			itemGrid)).BeginInit();
		this.SuspendLayout();

		this.buttonPanel.Controls.Add(this.deleteButton);
		this.buttonPanel.Controls.Add(this.editButton);
		this.buttonPanel.Controls.Add(this.newButton);
		this.buttonPanel.Controls.Add(this.nameCombo);
		this.buttonPanel.Controls.Add(this.nameLabel);
		this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Right;
		this.buttonPanel.Location = new System.Drawing.Point(305, 0);
		this.buttonPanel.Name = StringTable.LookupString(130625387);
		this.buttonPanel.Size = new System.Drawing.Size(101, 266);
		this.buttonPanel.TabIndex = 0;

		this.deleteButton.Location = new System.Drawing.Point(3, 101);
		this.deleteButton.Name = StringTable.LookupString(130564747);
		this.deleteButton.Size = new System.Drawing.Size(98, 37);
		this.deleteButton.TabIndex = 2;
		this.deleteButton.Text = StringTable.LookupString(130564771);
		this.deleteButton.UseVisualStyleBackColor = true;

		this.deleteButton.Click += new
			System.EventHandler(this.OnDeleteClick);

		this.editButton.Location = new System.Drawing.Point(3, 2);
		this.editButton.Name = StringTable.LookupString(130564679);
		this.editButton.Size = new System.Drawing.Size(98, 35);
		this.editButton.TabIndex = 2;
		this.editButton.Text = StringTable.LookupString(130564721);
		this.editButton.UseVisualStyleBackColor = true;

		this.editButton.Click += new
			System.EventHandler(this.OnEditClick);

		this.newButton.Location = new System.Drawing.Point(3, 139);
		this.newButton.Name = StringTable.LookupString(130564631);
		this.newButton.Size = new System.Drawing.Size(98, 23);
		this.newButton.TabIndex = 2;
		this.newButton.Text = StringTable.LookupString(130564610);
		this.newButton.UseVisualStyleBackColor = true;

		this.newButton.Click += new
			System.EventHandler(this.OnNewClick);

		this.nameCombo.FormattingEnabled = true;
		this.nameCombo.Location = new System.Drawing.Point(6, 78);
		this.nameCombo.Name = StringTable.LookupString(130549006);
		this.nameCombo.Size = new System.Drawing.Size(95, 21);
		this.nameCombo.TabIndex = 1;

		this.nameCombo.SelectedIndexChanged += new
			System.EventHandler(this.OnNameChanged);

		this.nameLabel.AutoSize = true;
		this.nameLabel.Location = new System.Drawing.Point(2, 61);
		this.nameLabel.Name = StringTable.LookupString(130622425);
		this.nameLabel.Size = new System.Drawing.Size(76, 13);
		this.nameLabel.TabIndex = 0;
		this.nameLabel.Text = StringTable.LookupString(130548009);
		this.gridPanel.Controls.Add(this.itemGrid);
		this.gridPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.gridPanel.Location = new System.Drawing.Point(0, 0);
		this.gridPanel.Name = StringTable.LookupString(130621804);
		this.gridPanel.Size = new System.Drawing.Size(305, 266);
		this.gridPanel.TabIndex = 1;

		this.itemGrid.AllowUserToOrderColumns = true;
		this.itemGrid.ColumnHeadersHeightSizeMode = System.Windows.
			Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.itemGrid.Dock = System.Windows.Forms.DockStyle.Fill;

		this.itemGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.
			EditOnEnter;
		this.itemGrid.Location = new System.Drawing.Point(0, 0);
		this.itemGrid.Name = StringTable.LookupString(130550543);
		this.itemGrid.Size = new System.Drawing.Size(305, 266);
		this.itemGrid.TabIndex = 2;

		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.gridPanel);
		this.Controls.Add(this.buttonPanel);
		this.Name = StringTable.LookupString(130564670);
		this.Size = new System.Drawing.Size(406, 266);
		this.buttonPanel.ResumeLayout(false);
		this.buttonPanel.PerformLayout();
		this.gridPanel.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize) (this.
			itemGrid)).EndInit();
		this.ResumeLayout(false);
	}
}
