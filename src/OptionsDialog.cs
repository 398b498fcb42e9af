using System;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Application user options dialog
/// </summary>
public sealed class OptionsDialog : Form, IWatchlistHost
{
	FormBase currPanel = null;
	/// <summary>
	/// Set by any page's OptionsModified notice. Cleared only by a successful save of all pages.
	/// </summary>
	bool modified;

	OptionsForm generalFPanel;
	OptionsPanel adapterCopyPanel;
	ConnectionSettingsPage generalZPanel;
	CredentialsForm explorerExplorerPanel;
	WatchlistPanel explorerTablePanel;
	SettingsPanel explorerNetworkPanel;
	ReportPanel explorerMetadataPanel;
	SetupPanel explorerFlagsPanel;
	MappingEditorForm explorerErrorsPanel;

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Panel leftPanel;
	private System.Windows.Forms.Panel panel;
	private System.Windows.Forms.Button xbtnApply;
	private System.Windows.Forms.Button applyButton;
	private System.Windows.Forms.Button cancelButton;
	private System.Windows.Forms.Label unforeseenLbl;
	private System.Windows.Forms.Label explorerGenLbl;
	private System.Windows.Forms.Label viewerGenLbl;
	private System.Windows.Forms.Label logFilesLbl;
	private System.Windows.Forms.Label quarried403sLbl;
	private System.Windows.Forms.Label fSharedResultsLbl;
	private System.Windows.Forms.Label investFilesLbl;
	private System.Windows.Forms.Label settingsBackupLbl;
	private System.Windows.Forms.Label defaultServersLbl;

	/// <summary>
	/// Creates a new OptionsDialog application user options dialog.
	/// </summary>
	public OptionsDialog(int leftPos, int topPos)
	{
		// The page area and labels must exist before the pages are added below.
		InitializeComponent();

		this.Location = new Point( leftPos, topPos );
		
		// Create all application controls
		generalFPanel = new OptionsForm(this);
		adapterCopyPanel = new OptionsPanel(this);
		generalZPanel = new ConnectionSettingsPage(this);
		explorerExplorerPanel = new CredentialsForm(this);
		explorerTablePanel = new WatchlistPanel(this);
		explorerNetworkPanel = new SettingsPanel(this);
		explorerMetadataPanel = new ReportPanel(this);
		explorerFlagsPanel = new SetupPanel(this);
		explorerErrorsPanel = new MappingEditorForm(this, null);

		// Add all application controls
		panel.Controls.Add( generalFPanel );
		generalFPanel.Dock = DockStyle.Fill;
		generalFPanel.Visible = false;

		panel.Controls.Add( adapterCopyPanel );
		adapterCopyPanel.Dock = DockStyle.Fill;
		adapterCopyPanel.Visible = false;

		panel.Controls.Add( generalZPanel );
		generalZPanel.Dock = DockStyle.Fill;
		generalZPanel.Visible = false;

		panel.Controls.Add( explorerExplorerPanel );
		explorerExplorerPanel.Dock = DockStyle.Fill;
		explorerExplorerPanel.Visible = false;

		panel.Controls.Add( explorerTablePanel );
		explorerTablePanel.Dock = DockStyle.Fill;
		explorerTablePanel.Visible = false;

		panel.Controls.Add( explorerNetworkPanel );
		explorerNetworkPanel.Dock = DockStyle.Fill;
		explorerNetworkPanel.Visible = false;

		panel.Controls.Add( explorerMetadataPanel );
		explorerMetadataPanel.Dock = DockStyle.Fill;
		explorerMetadataPanel.Visible = false;

		panel.Controls.Add( explorerFlagsPanel );
		explorerFlagsPanel.Dock = DockStyle.Fill;
		explorerFlagsPanel.Visible = false;

		panel.Controls.Add( explorerErrorsPanel );
		explorerErrorsPanel.Dock = DockStyle.Fill;
		explorerErrorsPanel.Visible = false;

		// Default is the first panel
		// Make it visible
		generalFPanel.Visible = true;
		unforeseenLbl.BackColor = Color.AliceBlue;

		// currPanel must match the initially visible page. modified starts false so Cancel closes
		// without prompting.
		currPanel = generalFPanel;
		modified = false;
	}

	/// <summary>
	/// Entry point for page notifications. Only EventKind.UIInternal is handled; any other kind
	/// returns null.
	/// </summary>
	public object HandleFeedCommand( EventKind functionCode , int arg1 , object arg2 , object arg3 )
	{
		object ret = null;

		EventKind fe = functionCode;
		switch( fe )
		{
			case EventKind.UIInternal:
				ret = HandleUIInternal( functionCode , arg1 , arg2 , arg3 );
				break;
		}

		return ret;
	}

	/// <summary>
	/// arg1 carries an ActionKind. Only OptionsModified is acted on; any other action returns null.
	/// </summary>
	private object HandleUIInternal( EventKind functionCode , int arg1 , object arg2 , object arg3 )
	{
		ActionKind action = (ActionKind)arg1;
		object ret = null;

		switch( action )
		{
			case ActionKind.OptionsModified:
				ret = __UIInternalApplyOptions( arg2 , arg3 );
				break;
		}

		return ret;
	}

	public DispatchAsyncResult StartDataJob( AsyncCallback callback , object state , EventKind functionCode , int arg1 , object arg2 , object arg3 )
	{
		return EventRouter.BeginCall( this , callback , state , functionCode , arg1 , arg2 , arg3 );
	}

	#region Event Handlers

	private void OnOptionName_Click( object sender , System.EventArgs e )
	{
		Label lbl = sender as Label;
		if(lbl == null)
			return;

		Control ctrl;
		FormBase page;
		// Every FormBase child is hidden first, so exactly one page is visible at the end.
		for( int i = 0; i < panel.Controls.Count; i++ )
		{
			ctrl = panel.Controls[i];
			page = ctrl as FormBase;
			if( page != null )
				page.Visible = false;
		}

		fSharedResultsLbl.BackColor = Color.LightSteelBlue;
		investFilesLbl.BackColor = Color.LightSteelBlue;
		explorerGenLbl.BackColor = Color.LightSteelBlue;
		quarried403sLbl.BackColor = Color.LightSteelBlue;
		logFilesLbl.BackColor = Color.LightSteelBlue;
		settingsBackupLbl.BackColor = Color.LightSteelBlue;
		viewerGenLbl.BackColor = Color.LightSteelBlue;
		defaultServersLbl.BackColor = Color.LightSteelBlue;
		unforeseenLbl.BackColor = Color.LightSteelBlue;

		// AliceBlue marks the selected label and LightSteelBlue the rest. The constructor uses the
		// same colours for the first page.
		lbl.BackColor = Color.AliceBlue;
		// Pages are chosen by label text, so the nine label texts must stay distinct. If two
		// match, the earlier branch wins. If none match, currPanel keeps the previous page and
		// that page is shown again.
		if( lbl.Text.Equals( unforeseenLbl.Text ) )
			currPanel = generalFPanel;
		else if( lbl.Text.Equals( explorerGenLbl.Text ) )
			currPanel = adapterCopyPanel;
		else if( lbl.Text.Equals( settingsBackupLbl.Text ) )
			currPanel = generalZPanel;
		else if( lbl.Text.Equals( investFilesLbl.Text ) )
			currPanel = explorerExplorerPanel;
		else if( lbl.Text.Equals( fSharedResultsLbl.Text ) )
			currPanel = explorerTablePanel;
		else if( lbl.Text.Equals( quarried403sLbl.Text ) )
			currPanel = explorerNetworkPanel;
		else if( lbl.Text.Equals( logFilesLbl.Text ) )
			currPanel = explorerMetadataPanel;
		else if( lbl.Text.Equals( viewerGenLbl.Text ) )
			currPanel = explorerFlagsPanel;
		else if ( lbl.Text.Equals( defaultServersLbl.Text ) )
			currPanel = explorerErrorsPanel;

		if( currPanel != null )
			currPanel.Visible = true;
	}

	private object __UIInternalApplyOptions( object sender , object arg3 )
	{
		object ret = null;
		
		// Any page's OptionsModified notice marks the dialog dirty. The arguments are not used,
		// and true is always returned.
		modified = true;

		cancelButton.Enabled = true;
		xbtnApply.Enabled = true;

		ret = true;
		return ret;
	}

	private void OnOKClick( object sender , System.EventArgs e )
	{
		bool applyOptionsResult = ApplyGeneralOptions();
		if( applyOptionsResult )
		{
			// Setting DialogResult closes the modal dialog. When a page rejects its values, the
			// dialog stays open.
			this.DialogResult = DialogResult.OK;
		}
	}

	private void OnCancelClick( object sender , System.EventArgs e )
	{
		if( modified )
		{
			// Answering No leaves DialogResult unset, so the dialog stays open with the edits
			// intact.
			if( MessageBox.Show( "Changing options will be canceled." , "Confirm Cancel Operation" , MessageBoxButtons.YesNo ) == DialogResult.Yes )
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}
		else
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
	private void OnApplyClick( object sender , System.EventArgs e )
	{
		// The result is ignored because the dialog stays open either way.
		ApplyGeneralOptions();
	}

	// Ensure proper apply of all control options.
	private bool ApplyGeneralOptions()
	{
		// With no unsaved edits this returns true without contacting any page, so OK still closes
		// the dialog.
		bool retVal = true;

		if( modified )
		{
			// First pass sends code 4 to each page in a fixed order and stops at the first page
			// that returns false. No page gets code 2 unless all nine pass. Each page must return
			// a boxed bool here, or the cast throws.
			retVal = ( bool )generalFPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

			if( retVal )
			{
				retVal = ( bool )adapterCopyPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

				if( retVal )
				{
					retVal = ( bool )generalZPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

					if( retVal )
					{
						retVal = ( bool )explorerExplorerPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

						if( retVal )
						{
							retVal = ( bool )explorerTablePanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

							if( retVal )
							{
								retVal = ( bool )explorerNetworkPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

								if( retVal )
								{
									retVal = ( bool )explorerMetadataPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

									if( retVal )
									{
										retVal = ( bool )explorerFlagsPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

										if( retVal )
										{
											retVal = ( bool )explorerErrorsPanel.HandleFeedCommand( EventKind.UIInternal , 4 , this , null );

											if(retVal)
											{
												// Second pass sends code 2 to every page. Its return
												// values are ignored.
												generalFPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												adapterCopyPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												generalZPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												explorerExplorerPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												explorerTablePanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												explorerNetworkPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												explorerMetadataPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												explorerFlagsPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );
												explorerErrorsPanel.HandleFeedCommand( EventKind.UIInternal , 2 , this , null );

												// Cleared only after a full save, so Cancel no
												// longer asks for confirmation. ConfigChange is
												// announced only after every page has received code
												// 2.
												modified = false;
												EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		return retVal;
	}

	#endregion
	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.leftPanel = new System.Windows.Forms.Panel();
		this.defaultServersLbl = new System.Windows.Forms.Label();
		this.xbtnApply = new System.Windows.Forms.Button();
		this.viewerGenLbl = new System.Windows.Forms.Label();
		this.applyButton = new System.Windows.Forms.Button();
		this.logFilesLbl = new System.Windows.Forms.Label();
		this.cancelButton = new System.Windows.Forms.Button();
		this.quarried403sLbl = new System.Windows.Forms.Label();
		this.fSharedResultsLbl = new System.Windows.Forms.Label();
		this.investFilesLbl = new System.Windows.Forms.Label();
		this.settingsBackupLbl = new System.Windows.Forms.Label();
		this.explorerGenLbl = new System.Windows.Forms.Label();
		this.unforeseenLbl = new System.Windows.Forms.Label();
		this.panel = new System.Windows.Forms.Panel();
		this.leftPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// leftPanel
		// 
		this.leftPanel.BackColor = System.Drawing.SystemColors.ActiveBorder;
		this.leftPanel.Controls.Add( this.defaultServersLbl );
		this.leftPanel.Controls.Add( this.xbtnApply );
		this.leftPanel.Controls.Add( this.viewerGenLbl );
		this.leftPanel.Controls.Add( this.applyButton );
		this.leftPanel.Controls.Add( this.logFilesLbl );
		this.leftPanel.Controls.Add( this.cancelButton );
		this.leftPanel.Controls.Add( this.quarried403sLbl );
		this.leftPanel.Controls.Add( this.fSharedResultsLbl );
		this.leftPanel.Controls.Add( this.investFilesLbl );
		this.leftPanel.Controls.Add( this.settingsBackupLbl );
		this.leftPanel.Controls.Add( this.explorerGenLbl );
		this.leftPanel.Controls.Add( this.unforeseenLbl );
		this.leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
		this.leftPanel.Location = new System.Drawing.Point( 0, 0 );
		this.leftPanel.Name = "leftPanel";
		this.leftPanel.Size = new System.Drawing.Size( 118, 308 );
		this.leftPanel.TabIndex = 0;
		// 
		// defaultServersLbl
		// 
		this.defaultServersLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.defaultServersLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.defaultServersLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.defaultServersLbl.Location = new System.Drawing.Point( 0 , 145 );
		this.defaultServersLbl.Name = "defaultServersLbl";
		this.defaultServersLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.defaultServersLbl.TabIndex = 16;
		this.defaultServersLbl.Text = "Default Servers";
		this.defaultServersLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.defaultServersLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// xbtnApply
		// 
		this.xbtnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.xbtnApply.Location = new System.Drawing.Point( -1 , 285 );
		this.xbtnApply.Name = "xbtnApply";
		this.xbtnApply.Size = new System.Drawing.Size( 119 , 23 );
		this.xbtnApply.TabIndex = 3;
		this.xbtnApply.Text = "Apply Options";
		this.xbtnApply.UseVisualStyleBackColor = true;
		this.xbtnApply.Click += new System.EventHandler( this.OnApplyClick );
		// 
		// viewerGenLbl
		// 
		this.viewerGenLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.viewerGenLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.viewerGenLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.viewerGenLbl.Location = new System.Drawing.Point( 0 , 127 );
		this.viewerGenLbl.Name = "viewerGenLbl";
		this.viewerGenLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.viewerGenLbl.TabIndex = 15;
		this.viewerGenLbl.Text = "Folder Browse";
		this.viewerGenLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.viewerGenLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// applyButton
		// 
		this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.applyButton.Location = new System.Drawing.Point( -1 , 263 );
		this.applyButton.Name = "applyButton";
		this.applyButton.Size = new System.Drawing.Size( 119 , 23 );
		this.applyButton.TabIndex = 2;
		this.applyButton.Text = "Apply";
		this.applyButton.UseVisualStyleBackColor = true;
		this.applyButton.Click += new System.EventHandler( this.OnOKClick );
		// 
		// logFilesLbl
		// 
		this.logFilesLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.logFilesLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.logFilesLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.logFilesLbl.Location = new System.Drawing.Point( 0 , 109 );
		this.logFilesLbl.Name = "logFilesLbl";
		this.logFilesLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.logFilesLbl.TabIndex = 14;
		this.logFilesLbl.Text = "Log Files";
		this.logFilesLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.logFilesLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// cancelButton
		// 
		this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.cancelButton.Location = new System.Drawing.Point( -1 , 241 );
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.Size = new System.Drawing.Size( 119 , 23 );
		this.cancelButton.TabIndex = 1;
		this.cancelButton.Text = "Cancel";
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += new System.EventHandler( this.OnCancelClick );
		// 
		// quarried403sLbl
		// 
		this.quarried403sLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.quarried403sLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.quarried403sLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.quarried403sLbl.Location = new System.Drawing.Point( 0 , 91 );
		this.quarried403sLbl.Name = "quarried403sLbl";
		this.quarried403sLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.quarried403sLbl.TabIndex = 12;
		this.quarried403sLbl.Text = "403 Files";
		this.quarried403sLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.quarried403sLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// fSharedResultsLbl
		// 
		this.fSharedResultsLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.fSharedResultsLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.fSharedResultsLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.fSharedResultsLbl.Location = new System.Drawing.Point( 0 , 73 );
		this.fSharedResultsLbl.Name = "fSharedResultsLbl";
		this.fSharedResultsLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.fSharedResultsLbl.TabIndex = 13;
		this.fSharedResultsLbl.Text = "File Comparison";
		this.fSharedResultsLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.fSharedResultsLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// investFilesLbl
		// 
		this.investFilesLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.investFilesLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.investFilesLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.investFilesLbl.Location = new System.Drawing.Point( 0 , 55 );
		this.investFilesLbl.Name = "investFilesLbl";
		this.investFilesLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.investFilesLbl.TabIndex = 11;
		this.investFilesLbl.Text = "Interesting Files";
		this.investFilesLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.investFilesLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// settingsBackupLbl
		// 
		this.settingsBackupLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.settingsBackupLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.settingsBackupLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.settingsBackupLbl.Location = new System.Drawing.Point( 0 , 37 );
		this.settingsBackupLbl.Name = "settingsBackupLbl";
		this.settingsBackupLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.settingsBackupLbl.TabIndex = 10;
		this.settingsBackupLbl.Text = "Settings Backup";
		this.settingsBackupLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.settingsBackupLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// explorerGenLbl
		// 
		this.explorerGenLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.explorerGenLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.explorerGenLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.explorerGenLbl.Location = new System.Drawing.Point( 0 , 19 );
		this.explorerGenLbl.Name = "explorerGenLbl";
		this.explorerGenLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.explorerGenLbl.TabIndex = 9;
		this.explorerGenLbl.Text = "Network Browse";
		this.explorerGenLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.explorerGenLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// unforeseenLbl
		// 
		this.unforeseenLbl.BackColor = System.Drawing.Color.LightSteelBlue;
		this.unforeseenLbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.unforeseenLbl.Font = new System.Drawing.Font( "Microsoft Sans Serif" , 8.25F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( (byte)( 0 ) ) );
		this.unforeseenLbl.Location = new System.Drawing.Point( 0 , 1 );
		this.unforeseenLbl.Name = StringTable.LookupString( 130572718 );
		this.unforeseenLbl.Size = new System.Drawing.Size( 118 , 17 );
		this.unforeseenLbl.TabIndex = 9;
		this.unforeseenLbl.Text = StringTable.LookupString( 130572633 );
		this.unforeseenLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		this.unforeseenLbl.Click += new System.EventHandler( this.OnOptionName_Click );
		// 
		// panel
		// 
		this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel.Location = new System.Drawing.Point( 118 , 0 );
		this.panel.Name = "panel";
		this.panel.Size = new System.Drawing.Size( 415 , 308 );
		this.panel.TabIndex = 0;
		// 
		// OptionsDialog
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF( 6F , 13F );
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size( 533 , 308 );
		this.Controls.Add( this.panel );
		this.Controls.Add( this.leftPanel );
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Name = "MFApplicationOptionsForm";
		this.ShowInTaskbar = false;
		this.Text = "Application Settings";
		this.leftPanel.ResumeLayout( false );
		this.ResumeLayout( false );
	}
	#endregion
}
