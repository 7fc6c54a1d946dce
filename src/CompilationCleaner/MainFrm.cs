/*
 * Finds files under one or more folders that match a stored filter collection, lists them, and
 * deletes the checked ones. A scan turns the selected filter's groups into ManagedPatternGroup
 * records and starts a background _FinderThread. That thread reports each hit and its completion
 * through Invoke, so FileFoundCB and SearchDoneCB run on the UI thread, and it reads the static
 * s_bStop flag through a pointer, which Escape or the scan button set. The scan button's Tag is
 * non-null only while a scan runs. Filters and recent paths come from MStorage at construction and
 * are written back when the form closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.IO;

using System.Globalization;

using Microsoft.Win32;

using garvolix;

namespace CompilationCleaner
{

	// ..............................................................
	//
	/// <summary>
	/// Main form which draws UI and displays results.
	/// </summary>
	///
	public partial class MainFrm : Form
	{
        /// <summary>
        /// The only stop signal shared with the worker thread. btnScan_Click clears it before each
        /// scan and hands its address to the finder, and SearchDoneCB reads it to report "Stopped"
        /// or "Done".
        /// </summary>
        private static bool s_bStop = false;

		/// <summary>
		/// Stays null, so the "n" formats below fall back to the current culture.
		/// </summary>
		private NumberFormatInfo m_pNFO = null;
		private LVSorter m_pLvSorter = null;
		private ContextMenu m_pLvCtxMnu;
		private MenuItem m_pMnuCheckAll;
		private MenuItem m_pMnuCheckNone;
		private MenuItem m_pMnuCheckSel;
		private MenuItem m_pMnuUncheckSel;
		private MenuItem menuItem1;
		private MenuItem m_pMnuSelAll;
		private MenuItem m_pMnuUnselAll;
		private ImageList m_imlLvSm;
		private ToolTip m_pTT;
		private MenuItem m_pMnuInvSels;
		private Button m_pBtnScan;
		private Button m_pBtnClean;
		private ComboBox m_pCboPaths;
		private ComboBox m_pCboFilter;
		private Label lblPaths;
		private Label lblFileFilter;
		private Button m_pBtnAddDir;
		private System.Windows.Forms.FolderBrowserDialog m_pDlgBrowse;
		private ColumnHeader colFile;
		private ColumnHeader colPath;
		private ListView m_pLV;
		private ColumnHeader colMod;
		private ColumnHeader colSize;
		/// <summary>
		/// Each index here is the index of the matching image in m_imlLvSm. An empty slot marks the
		/// end of the used part, and _GetImageIndex doubles the array when it is full.
		/// </summary>
		private static string[] m_aExtStrs = new string[16];
		private ColumnHeader colExt;
		private CheckBox m_chkSubDirs;
        private Button m_pBtnModFilt;
        /// <summary>
        /// The three counters are reset at the start of each scan and grow in FileFoundCB.
        /// </summary>
        private uint m_uFound = 0;
        private uint m_uEmpties = 0;
        private ulong m_qwBytes = 0;
        private Label m_pLblStatus;
        private System.ComponentModel.IContainer components;
        public MStorage m_pStorage;

		// ............................................................
		//
		public MainFrm()
		{
			// This must run before _LoadStoredData, which fills the combo boxes the designer code
			// creates.
			InitializeComponent();

            _LoadStoredData();
		}

		// ............................................................
		//
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing &&
				components != null )
			{
				// components owns the image list and the tooltip created in InitializeComponent.
				components.Dispose();
			}
			base.Dispose( disposing );
		}

    #region Windows Form Designer generated code
		//
		// Required for Windows Form Designer support
		//
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.m_pBtnScan = new System.Windows.Forms.Button();
			this.m_pBtnClean = new System.Windows.Forms.Button();
			this.m_pCboPaths = new System.Windows.Forms.ComboBox();
			this.m_pCboFilter = new System.Windows.Forms.ComboBox();
			this.lblPaths = new System.Windows.Forms.Label();
			this.lblFileFilter = new System.Windows.Forms.Label();
			this.m_pBtnAddDir = new System.Windows.Forms.Button();
			this.m_pDlgBrowse = new System.Windows.Forms.FolderBrowserDialog();
			this.m_pLV = new System.Windows.Forms.ListView();
			this.colFile = new System.Windows.Forms.ColumnHeader();
			this.colPath = new System.Windows.Forms.ColumnHeader();
			this.colExt = new System.Windows.Forms.ColumnHeader();
			this.colSize = new System.Windows.Forms.ColumnHeader();
			this.colMod = new System.Windows.Forms.ColumnHeader();
			this.m_pLvCtxMnu = new System.Windows.Forms.ContextMenu();
			this.m_pMnuCheckAll = new System.Windows.Forms.MenuItem();
			this.m_pMnuCheckNone = new System.Windows.Forms.MenuItem();
			this.m_pMnuCheckSel = new System.Windows.Forms.MenuItem();
			this.m_pMnuUncheckSel = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.m_pMnuSelAll = new System.Windows.Forms.MenuItem();
			this.m_pMnuUnselAll = new System.Windows.Forms.MenuItem();
			this.m_pMnuInvSels = new System.Windows.Forms.MenuItem();
			this.m_imlLvSm = new System.Windows.Forms.ImageList(this.components);
			this.m_chkSubDirs = new System.Windows.Forms.CheckBox();
			this.m_pBtnModFilt = new System.Windows.Forms.Button();
			this.m_pLblStatus = new System.Windows.Forms.Label();
			this.m_pTT = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			this.m_pBtnScan.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.m_pBtnScan.Location = new System.Drawing.Point(464, 464);
			this.m_pBtnScan.Name = "m_pBtnScan";
			this.m_pBtnScan.Size = new System.Drawing.Size(96, 23);
			this.m_pBtnScan.TabIndex = 0;
			this.m_pBtnScan.Text = "Scan for Junk";
			this.m_pBtnScan.Click += new System.EventHandler(this.btnScan_Click);
			this.m_pBtnClean.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.m_pBtnClean.Enabled = false;
			this.m_pBtnClean.Location = new System.Drawing.Point(568, 464);
			this.m_pBtnClean.Name = "m_pBtnClean";
			this.m_pBtnClean.Size = new System.Drawing.Size(96, 23);
			this.m_pBtnClean.TabIndex = 1;
			this.m_pBtnClean.Text = "Clean Checked";
			this.m_pTT.SetToolTip(this.m_pBtnClean, "Click to delete checked files in ListView (RecycleBin not used)");
			this.m_pBtnClean.Click += new System.EventHandler(this.m_pBtnClean_Click);
			this.m_pCboPaths.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.m_pCboPaths.Location = new System.Drawing.Point(0, 24);
			this.m_pCboPaths.Name = "m_pCboPaths";
			this.m_pCboPaths.Size = new System.Drawing.Size(376, 21);
			this.m_pCboPaths.TabIndex = 2;
			this.m_pCboPaths.SelectedIndexChanged += new System.EventHandler(this.m_pCboPaths_SelectedIndexChanged);
			this.m_pCboFilter.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.m_pCboFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_pCboFilter.Location = new System.Drawing.Point(0, 72);
			this.m_pCboFilter.Name = "m_pCboFilter";
			this.m_pCboFilter.Size = new System.Drawing.Size(692, 21);
			this.m_pCboFilter.TabIndex = 3;
			this.lblPaths.Location = new System.Drawing.Point(8, 8);
			this.lblPaths.Name = "lblPaths";
			this.lblPaths.Size = new System.Drawing.Size(136, 16);
			this.lblPaths.TabIndex = 4;
			this.lblPaths.Text = "Path(s) to Search Under:";
			this.lblFileFilter.Location = new System.Drawing.Point(8, 56);
			this.lblFileFilter.Name = "lblFileFilter";
			this.lblFileFilter.Size = new System.Drawing.Size(96, 16);
			this.lblFileFilter.TabIndex = 5;
			this.lblFileFilter.Text = "Active File Filters:";
			this.m_pTT.SetToolTip(this.lblFileFilter, "Lists the filters that will be used during scan");
			this.m_pBtnAddDir.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.m_pBtnAddDir.Location = new System.Drawing.Point(388, 24);
			this.m_pBtnAddDir.Name = "m_pBtnAddDir";
			this.m_pBtnAddDir.Size = new System.Drawing.Size(68, 20);
			this.m_pBtnAddDir.TabIndex = 6;
			this.m_pBtnAddDir.Text = "Add Path";
			this.m_pBtnAddDir.Click += new System.EventHandler(this.btnBrowse_Click);
			this.m_pDlgBrowse.ShowNewFolderButton = false;
			this.m_pLV.AllowColumnReorder = true;
			this.m_pLV.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.m_pLV.AutoArrange = false;
			this.m_pLV.CheckBoxes = true;
			this.m_pLV.Columns.AddRange(
				new System.Windows.Forms.ColumnHeader[] {
															this.colFile, this.colPath, this.colExt,
															this.colSize,
															this.colMod} );
			this.m_pLV.ContextMenu = this.m_pLvCtxMnu;
			this.m_pLV.FullRowSelect = true;
			this.m_pLV.GridLines = true;
			this.m_pLV.HideSelection = false;
			this.m_pLV.Location = new System.Drawing.Point(0, 100);
			this.m_pLV.Name = "m_pLV";
			this.m_pLV.Size = new System.Drawing.Size(696, 356);
			this.m_pLV.SmallImageList = this.m_imlLvSm;
			this.m_pLV.TabIndex = 7;
			this.m_pLV.View = System.Windows.Forms.View.Details;
			this.m_pLV.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_pLV_ColumnClick);
			this.m_pLV.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_pLV_ItemCheck);
			this.colFile.Text = "File";
			this.colFile.Width = 173;
			this.colPath.Text = "Path";
			this.colPath.Width = 275;
			this.colExt.Text = "Ext";
			this.colExt.Width = 35;
			this.colSize.Text = "Bytes";
			this.colSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colSize.Width = 89;
			this.colMod.Text = "Modified";
			this.colMod.Width = 109;
			this.m_pLvCtxMnu.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.m_pMnuCheckAll,
														this.m_pMnuCheckNone,
														this.m_pMnuCheckSel,
														this.m_pMnuUncheckSel,
														this.menuItem1,
														this.m_pMnuSelAll,
														this.m_pMnuUnselAll,
														this.m_pMnuInvSels} );
			this.m_pMnuCheckAll.Index = 0;
			this.m_pMnuCheckAll.Text = "Check All";
			this.m_pMnuCheckAll.Click += new System.EventHandler(this.m_pMnuCheckAll_Click);
			this.m_pMnuCheckNone.Index = 1;
			this.m_pMnuCheckNone.Text = "Uncheck All";
			this.m_pMnuCheckNone.Click += new System.EventHandler(this.m_pMnuCheckNone_Click);
			this.m_pMnuCheckSel.Index = 2;
			this.m_pMnuCheckSel.Text = "Check Selected";
			this.m_pMnuCheckSel.Click += new System.EventHandler(this.m_pMnuCheckSel_Click);
			this.m_pMnuUncheckSel.Index = 3;
			this.m_pMnuUncheckSel.Text = "Uncheck Selected";
			this.m_pMnuUncheckSel.Click += new System.EventHandler(this.m_pMnuUncheckSel_Click);
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			this.m_pMnuSelAll.Index = 5;
			this.m_pMnuSelAll.Text = "Select All";
			this.m_pMnuSelAll.Click += new System.EventHandler(this.m_pMnuSelAll_Click);
			this.m_pMnuUnselAll.Index = 6;
			this.m_pMnuUnselAll.Text = "Unselect All";
			this.m_pMnuUnselAll.Click += new System.EventHandler(this.m_pMnuUnselAll_Click);
			this.m_pMnuInvSels.Index = 7;
			this.m_pMnuInvSels.Text = "Invert Selections";
			this.m_pMnuInvSels.Click += new System.EventHandler(this.m_pMnuInvSels_Click);
			this.m_imlLvSm.ImageSize = new System.Drawing.Size(16, 16);
			this.m_imlLvSm.TransparentColor = System.Drawing.Color.Transparent;
			this.m_chkSubDirs.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.m_chkSubDirs.Checked = true;
			this.m_chkSubDirs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_chkSubDirs.Location = new System.Drawing.Point(480, 24);
			this.m_chkSubDirs.Name = "m_chkSubDirs";
			this.m_chkSubDirs.Size = new System.Drawing.Size(104, 20);
			this.m_chkSubDirs.TabIndex = 8;
			this.m_chkSubDirs.Text = "Search SubDirs";
			this.m_pBtnModFilt.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.m_pBtnModFilt.Location = new System.Drawing.Point(604, 48);
			this.m_pBtnModFilt.Name = "m_pBtnModFilt";
			this.m_pBtnModFilt.Size = new System.Drawing.Size(84, 20);
			this.m_pBtnModFilt.TabIndex = 9;
			this.m_pBtnModFilt.Text = "Modify Filters";
			this.m_pBtnModFilt.Click += new System.EventHandler(this.m_pBtnModFilt_Click);
			this.m_pLblStatus.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.m_pLblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_pLblStatus.Location = new System.Drawing.Point(8, 468);
			this.m_pLblStatus.Name = "m_pLblStatus";
			this.m_pLblStatus.Size = new System.Drawing.Size(408, 20);
			this.m_pLblStatus.TabIndex = 10;
			this.m_pLblStatus.Text = "Ready.";
			this.m_pLblStatus.TextAlign = ContentAlignment.MiddleLeft;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(696, 495);
			this.Controls.Add(this.m_pLblStatus);
			this.Controls.Add(this.m_pBtnModFilt);
			this.Controls.Add(this.m_chkSubDirs);
			this.Controls.Add(this.m_pLV);
			this.Controls.Add(this.m_pBtnAddDir);
			this.Controls.Add(this.lblFileFilter);
			this.Controls.Add(this.lblPaths);
			this.Controls.Add(this.m_pCboFilter);
			this.Controls.Add(this.m_pCboPaths);
			this.Controls.Add(this.m_pBtnClean);
			this.Controls.Add(this.m_pBtnScan);
			this.KeyPreview = true;
			this.Name = "MainFrm";
			this.Text = "Compilation Cleaner";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainFrm_KeyDown);
			this.Closed += new System.EventHandler(this.MainFrm_Closed);
			this.ResumeLayout(false);

		}
    #endregion

        /// <summary>
        /// Wraps everything one search needs so that a ThreadStart with no arguments can run it.
        /// </summary>
        private class _FinderThread
        {
            public delegate void DelSrchDoneCB();

            private garvolix.MFindFilesByPatternAndSig.DelFileCB m_pDelCB;
            private garvolix.MFindFilesByPatternAndSig.ManagedPatternGroup[] m_pPattGrps;
            private DelSrchDoneCB m_pSrchDoneCB;
            private String[] m_aPaths;
            private bool m_bSrchSubDirs;
            /// <summary>
            /// Points at MainFrm.s_bStop and is passed straight to the finder's constructor.
            /// </summary>
            unsafe private bool* m_pbStop;

            unsafe public _FinderThread( MFindFilesByPatternAndSig.DelFileCB pDelCB,
                DelSrchDoneCB pSrchDoneCB,
                MFindFilesByPatternAndSig.ManagedPatternGroup[] pPattGrpArr,
                String[] aPaths,
                bool bSrchSubDirs,
                bool* pbStop )
            {
                m_pDelCB = pDelCB;
                m_pPattGrps = pPattGrpArr;
                m_pSrchDoneCB = pSrchDoneCB;
                m_aPaths = aPaths;
                m_bSrchSubDirs = bSrchSubDirs;
                m_pbStop = pbStop;
            }

            unsafe public void ThreadProc()
            {
                int i = 0;

                // One finder serves every root path in turn.
                garvolix.MFindFilesByPatternAndSig pFinder =
                    new MFindFilesByPatternAndSig( m_pPattGrps, m_pbStop );

                // The roots are searched one after another in the order the user typed them.
                for( i = 0; i < m_aPaths.Length; ++i )
                {
                    pFinder.FindFiles( m_aPaths[ i ],
                        m_bSrchSubDirs, m_pDelCB );
                }

                // The done callback is reached once, after the last root.
                m_pSrchDoneCB();
            }
        };

        // ............................................................
        //
        unsafe private void btnScan_Click( object sender, System.EventArgs e )
        {
            // While a scan runs the button stops it, as Escape does.
            if( m_pBtnScan.Tag != null )
            {
                // The worker sees the change through its pointer, and SearchDoneCB later restores
                // the button.
                s_bStop = true;
                return;
            }

            // The whole text, which may hold several roots joined by ';', is kept as one history
            // entry.
            String sPaths = m_pCboPaths.Text.Trim();

            if( sPaths.Length != 0 )
            {
                _AddPathToCboBox( sPaths );
            }

            // With no filter selected (none stored as active) there is nothing to scan for.
            if( m_pCboFilter.SelectedIndex < 0 )
            {
                return;
            }

            // Combo indexes match pColls indexes because _LoadFiltersCtrl adds the items in
            // collection order.
            MStorage.PattColl pColl =
                m_pStorage.m_pStore.pColls[ m_pCboFilter.SelectedIndex ] as MStorage.PattColl;
            MFindFilesByPatternAndSig.ManagedPatternGroup[] aGrps =
                new MFindFilesByPatternAndSig.ManagedPatternGroup[ pColl.pGroups.Count ];

            // Copies each stored group's signature ID, signature and pattern strings into the
            // record type the finder takes.
            for( int i = 0; i < aGrps.Length; i++ )
            {
                MStorage.PattGroup pGrp = pColl.pGroups[ i ] as MStorage.PattGroup;

                aGrps[ i ] = new MFindFilesByPatternAndSig.ManagedPatternGroup();
                aGrps[ i ].uSigID = pGrp.uSigID;
                aGrps[ i ].signature = pGrp.aSig;
                aGrps[ i ].aPatts = pGrp.aPattStrs;
            }

            // Clearing the list and counters here means each scan reports only its own results.
            m_pLV.Items.Clear();
            m_uFound = 0;
            m_uEmpties = 0;
            m_qwBytes = 0;
            s_bStop = false;

            // SearchDoneCB restores the button when the finder is through.
            m_pBtnScan.Tag = sPaths;
            m_pBtnScan.Text = "Stop Scan";
            m_pBtnScan.ForeColor = Color.Red;

            // The finder thread hands every report to the UI thread, which alone may change the
            // controls.
            _FinderThread pFT;

            fixed( bool* pbStop = &s_bStop )
            {
                // Invoke blocks the worker until the UI thread has added the row, so reports
                // arrive in order.
                pFT = new _FinderThread(
                    delegate( MFindFilesByPatternAndSig.ManagedFileData pFD )
                    {
                        Invoke( new MFindFilesByPatternAndSig.DelFileCB( FileFoundCB ), pFD );
                    },
                    delegate { Invoke( new _FinderThread.DelSrchDoneCB( SearchDoneCB ) ); },
                    aGrps, sPaths.Split( ';' ), m_chkSubDirs.Checked, pbStop );
            }

            System.Threading.Thread pThread =
                new System.Threading.Thread( new System.Threading.ThreadStart( pFT.ThreadProc ) );

            // A background thread does not keep the process alive after the form closes.
            pThread.IsBackground = true;
            pThread.Start();
        }

        // ............................................................
        //
        private void btnBrowse_Click( object sender, System.EventArgs e )
        {
            // The registry lookups only choose where the folder dialog opens. The dialog works
            // without them.
            RegistryKey pVsKey = Registry.CurrentUser.OpenSubKey(
                "Software\\Microsoft\\VisualStudio" );

            if( pVsKey != null )
            {
                String[] aVers = { "8.0", "7.1", "7.0", "6.0" };
                RegistryKey pVerKey = null;

                // Tries the version keys in the listed order and stops at the first that exists.
                for( int i = 0; i < aVers.Length && pVerKey == null; i++ )
                {
                    pVerKey = pVsKey.OpenSubKey( aVers[ i ] );
                }

                if( pVerKey != null )
                {
                    String sProjLoc =
                        (String)pVerKey.GetValue( "VisualStudioProjectsLocation" );
                    pVerKey.Close();

                    if( sProjLoc != null )
                    {
                        m_pDlgBrowse.SelectedPath = sProjLoc;
                    }
                }

                pVsKey.Close();
            }

            if( DialogResult.OK == m_pDlgBrowse.ShowDialog( this ) )
            {
                String sPaths = m_pCboPaths.Text.Trim();

                if( sPaths.Length != 0 )
                {
                    // The ';' separator matches the Split in btnScan_Click, so each added folder
                    // becomes a separate root.
                    sPaths += ";";
                }

                m_pCboPaths.Text = sPaths + m_pDlgBrowse.SelectedPath;
            }
        }

        // ............................................................
        //
        private int _GetImageIndex( String psExtLwr )
        {
            // Files without an extension share the slot for the empty string.
            if( psExtLwr == null )
            {
                psExtLwr = "";
            }

            int i = 0;

            // A linear search over the used slots. The loop ends either on a match or at the first
            // empty slot, which becomes the new entry.
            while( m_aExtStrs[ i ] != null )
            {
                if( m_aExtStrs[ i ].Equals( psExtLwr ) )
                {
                    return i;
                }

                i++;

                // Only reached when every slot is used. For example, with 16 filled slots i
                // reaches 16, the array grows to 32, and the new extension goes into slot 16.
                if( i >= m_aExtStrs.Length )
                {
                    String[] saTmp = new String[ i << 1 ];

                    for( int i2 = 0; i2 < m_aExtStrs.Length; i2++ )
                    {
                        saTmp[ i2 ] = m_aExtStrs[ i2 ];
                    }

                    m_aExtStrs = saTmp;
                    break;
                }
            }

            m_imlLvSm.Images.Add( _GetAssociatedSmIcon( psExtLwr ) );
            // The image list and m_aExtStrs must grow in step, or rows would show the wrong icon.
            Debug.Assert( m_imlLvSm.Images.Count == (i + 1) );

            m_aExtStrs[ i ] = psExtLwr;

            return i;
        }

        // ............................................................
        //
        /// <summary>
        /// Stand-in: the original asked the Windows shell (SHGetFileInfoA) for the extension's
        /// small icon; Mono has no shell, so every extension gets the same stock icon.
        /// </summary>
        private static Icon _GetAssociatedSmIcon( String psExtLwr )
        {
            return SystemIcons.WinLogo;
        }

		// ............................................................
		//
		/// <summary>
		/// Callback accessible for unmanaged code to report files found.
		/// </summary>
		/// <param name="pFD"> Data returned from unmanaged code </param>
		///
        public void FileFoundCB( garvolix.MFindFilesByPatternAndSig.ManagedFileData pFD )
		{
			ListViewItem li = new ListViewItem( pFD.psFName );
			li.SubItems.Add( pFD.psPath );
			String sExtLwr = null;

			// A dot at position 0 (as in ".cvsignore") is not treated as an extension start.
			// Neither is a name with no dot, and both get a null extension.
			int iDotIdx = pFD.psFName.LastIndexOf( '.' );

			if( iDotIdx > 0 )
			{
				// For example, "Main.OBJ" gives "obj".
				sExtLwr = pFD.psFName.Substring( iDotIdx + 1 ).ToLower();
			}

			// ............................................................
			// ext is normalized to lower case
			//
			li.SubItems.Add( sExtLwr );
			li.ImageIndex = _GetImageIndex( sExtLwr );

			// ............................................................
			// accumilated size statistics
			//
			if( pFD.uSize > 0 )
			{
				// Zero-byte files add nothing to the byte total and are counted as empty instead.
				m_qwBytes += pFD.uSize;
			}
            else
            {
                ++m_uEmpties;
            }

		    li.SubItems.Add( pFD.uSize.ToString( "n", m_pNFO ) );

			// The FILETIME value is converted to local time. "g" gives the culture's short date
			// and short time.
			DateTime dt = DateTime.FromFileTime( (long)pFD.ftMod );
			li.SubItems.Add( dt.ToString( "g", null ) );

			m_pLV.Items.Add( li );
            ++m_uFound;
            // Runs on the UI thread through Invoke, so the label can be updated here directly.
            m_pLblStatus.Text = "Searching... " +
                m_uFound.ToString();
		}

		// ............................................................
		//
		public void SearchDoneCB()
		{
			// Clearing the Tag ends the running state checked by btnScan_Click and
			// MainFrm_KeyDown.
			m_pBtnScan.Tag = null;
			m_pBtnScan.Text = "Scan for Junk";
			m_pBtnScan.ForeColor = SystemColors.ControlText;

			StringBuilder sb = new StringBuilder( 256 );

            String stopperString;

            // s_bStop is true only if the user asked to stop, since each scan clears it before
            // starting.
            if( s_bStop )
            {
                stopperString = "Stopped";
            }
            else
            {
                stopperString = "Done";
            }

            sb.Append( stopperString );
            sb.Append( ". Found " );
            sb.Append( m_uFound ).Append( " files, " );
            sb.Append( m_qwBytes.ToString( "n", m_pNFO ) );
            sb.Append( " bytes of useless junk, " );
            sb.Append( m_uEmpties ).Append( " empty files." );

		    m_pLblStatus.Text = sb.ToString();
		}

        // ............................................................
        //
        private void _LoadFiltersCtrl( bool bFirstLoad )
        {
            ArrayList pColls = m_pStorage.m_pStore.pColls;

            int iNewIdx = 0;

            // On first load the stored index is restored. Later reloads start at 0 and then try to
            // keep the current selection.
            if( bFirstLoad )
            {
                iNewIdx = m_pStorage.m_pStore.iActiveFilter;
            }

            String sOldVal = null;

            // With no filter selected (none stored as active) there is no old text, and the first
            // filter is picked.
            if( !bFirstLoad && null != m_pCboFilter.SelectedItem )
            {
                sOldVal = m_pCboFilter.SelectedItem.ToString();
            }

            m_pCboFilter.Items.Clear();

            for( int i = 0; i < pColls.Count; i++ )
            {
                MStorage.PattColl pColl = pColls[ i ] as MStorage.PattColl;

                String sItem = pColl.psName + " (" + pColl.psAllPatts + ")";

                m_pCboFilter.Items.Add( sItem );

                // The previous selection is found again by matching its display text. If the name
                // or patterns changed, the first filter is selected instead.
                if( !bFirstLoad && sItem.Equals( sOldVal ) )
                {
                    iNewIdx = i;
                }
            }

            m_pCboFilter.SelectedIndex = iNewIdx;     
        }

        private void m_pBtnModFilt_Click( object sender, System.EventArgs e )
        {
            // The dialog edits a deep copy, so Cancel leaves the stored filters untouched.
            FilterDlg pDlg = new FilterDlg(
                m_pStorage.GetDeepCopyOfPatternsCollection() );


			if( DialogResult.OK == pDlg.ShowDialog( this ) )
			{
				// On OK the edited collection replaces the stored one, and the combo is rebuilt
				// from it.
				m_pStorage.m_pStore.pColls = pDlg.GetPattCollsPtr();
			    _LoadFiltersCtrl( false );
            }

			pDlg.Dispose();
        }
        
        // ............................................................
        //
        private void m_pBtnClean_Click(
            object sender,
            System.EventArgs e )
        {
            m_pBtnClean.Enabled = false;

            uint uDeleted = 0;

            if( m_pLV.Items.Count > 0 )
            {
                this.Cursor = Cursors.WaitCursor;
                m_pLV.BeginUpdate();

                // Walking backwards keeps RemoveAt from shifting rows that have not been visited
                // yet. Removing row 3 of 0 to 4 leaves rows 0 to 2 where they were.
                for( int i = m_pLV.Items.Count - 1; i >= 0; --i )
                {
                    ListViewItem li = m_pLV.Items[ i ];

                    if( li.Checked )
                    {
                        try
                        {
                            // Rebuilds the full path from the Path column and the File column.
                            String sFullPath = li.SubItems[ 1 ].Text + "\\" + li.Text;
                            FileInfo fi = new FileInfo( sFullPath );

                            if( fi.Exists )
                            {
                                fi.Delete();
                                ++uDeleted;
                            }
                            else
                            {
                                NiceMsgBox.MsgBox.Exclaim( this,
                                    "File: \"" + sFullPath + "\" does not exist",
                                    this.Text );
                            }

                            // The row is removed whether the file was deleted or already missing.
                            m_pLV.Items.RemoveAt( i );
                        }
                        catch( System.Exception ex )
                        {
                            NiceMsgBox.MsgBox.Error( this, ex.Message,
                                this.Text );
                            // A failed delete leaves the row in place, and the button is enabled
                            // again if any checked rows remain.
                            m_pBtnClean.Enabled =
                                (m_pLV.CheckedItems.Count == 0) ? false : true;
                        }        
                    }
                }

                m_pLV.EndUpdate();
                this.Cursor = Cursors.Default;
            }

            m_pLblStatus.Text = "Deleted " + uDeleted.ToString() + " files.";
        }
		
        // ............................................................
		//
		private void m_pMnuCheckAll_Click( object sender, System.EventArgs e ) { _CheckAllLvItems( true );  }
		private void m_pMnuCheckNone_Click( object sender, System.EventArgs e ) { _CheckAllLvItems( false ); }
		private void m_pMnuUnselAll_Click( object sender, System.EventArgs e ) { _SelAllLvItems( false ); }
		private void m_pMnuSelAll_Click( object sender, System.EventArgs e ) { _SelAllLvItems( true ); }
		private void m_pMnuCheckSel_Click( object sender, System.EventArgs e ) { _CheckSelLvItems( true ); }
		private void m_pMnuUncheckSel_Click( object sender, System.EventArgs e ) { _CheckSelLvItems( false ); }

        // ............................................................
        //
		private void m_pMnuInvSels_Click( object sender, System.EventArgs e )
		{
			for( int i = 0; i < m_pLV.Items.Count; i++ )
			{
				ListViewItem li = m_pLV.Items[ i ];
				li.Selected = !li.Selected;
			}
		}

        // ............................................................
        //
        private void _CheckAllLvItems( bool bCheck )
        {
            // A new delegate to the same method and target compares equal, so -= detaches the
            // existing handler.
            ItemCheckEventHandler pCheckCB =
                new ItemCheckEventHandler( m_pLV_ItemCheck );

            // Detaching the handler stops it from running once per item. The button state is set
            // once afterwards.
            m_pLV.ItemCheck -= pCheckCB;
            m_pLV.BeginUpdate();

            for( int i = 0; i < m_pLV.Items.Count; i++ )
            {
                m_pLV.Items[ i ].Checked = bCheck;
            }

            m_pLV.EndUpdate();
            m_pLV.ItemCheck += pCheckCB;

            m_pBtnClean.Enabled = bCheck;
        }


        // ............................................................
        //
        private void _CheckSelLvItems( bool bCheck )
        {
            ItemCheckEventHandler pCheckCB =
                new ItemCheckEventHandler( m_pLV_ItemCheck );

            // Same detach and reattach as _CheckAllLvItems. The button state is taken from the
            // real checked count afterwards.
            m_pLV.ItemCheck -= pCheckCB;
            m_pLV.BeginUpdate();

            ListView.ListViewItemCollection lvic = m_pLV.Items;
            int iLen = lvic.Count;
            int i;

            for( i = 0; i < iLen; i++ )
            {
                ListViewItem li = lvic[ i ];

                if( li.Selected )
                {
                    li.Checked = bCheck;
                }
            }

            m_pLV.EndUpdate();
            m_pLV.ItemCheck += pCheckCB;
            m_pBtnClean.Enabled = (m_pLV.CheckedItems.Count == 0) ? false : true;
        }

        // ............................................................
        //
		private void _SelAllLvItems( bool bSelect )
		{
			m_pLV.BeginUpdate();

			for( int i = 0; i < m_pLV.Items.Count; i++ )
			{
				m_pLV.Items[ i ].Selected = bSelect;
			}

			m_pLV.EndUpdate();
		}

        // ............................................................
        //
        private void m_pLV_ColumnClick(
            object sender,
            ColumnClickEventArgs pColClickArgs )
        {
            // The first click creates the sorter and assigns it, which sorts the list. Later
            // clicks change the column and sort again.
            if( m_pLvSorter == null )
            {
                m_pLvSorter = new LVSorter( pColClickArgs.Column );
                m_pLV.ListViewItemSorter = m_pLvSorter;
            }
            else
            {
                m_pLvSorter.SetColumn( pColClickArgs.Column );
                m_pLV.Sort();
            }
        }

        // ............................................................
        //
        private void m_pLV_ItemCheck( object sender, ItemCheckEventArgs pE )
        {
            // ItemCheck fires before the state changes, so CheckedItems does not yet include this
            // item. The count is corrected by one. For example, 2 checked and one being unchecked
            // gives 1, and the button stays enabled.
            int iLen = m_pLV.CheckedItems.Count;

            if( pE.NewValue == CheckState.Checked )
            {
                iLen++;
            }
            else
            {
                iLen--;
            }

            m_pBtnClean.Enabled = (iLen == 0) ? false : true;
        }

        private void MainFrm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape before the focused control does. It has an
            // effect only while a scan is running.
            if( (e.KeyCode == Keys.Escape) &&
                (m_pBtnScan.Tag != null) )
            {
                s_bStop = true;
            }
        }

        private void _LoadStoredData()
        {
            m_pStorage = new MStorage();
            m_pStorage.LoadFromDisk();

            // The filter combo is filled only when at least one collection is stored.
            if( m_pStorage.m_pStore.pColls.Count != 0 )
            {
                _LoadFiltersCtrl( true );
            }

            ArrayList pPaths = m_pStorage.m_pStore.pPaths;

            if( pPaths != null )
            {
                m_pCboPaths.Items.Clear();

                int i;
                int iLen = pPaths.Count;

                if( iLen > 0 )
                {
                    for( i = 0; i < iLen; i++ )
                    {
                        object oPath = pPaths[ i ];
                        m_pCboPaths.Items.Add( oPath );
                    }

                    // Selects the first entry, which is the path used most recently.
                    m_pCboPaths.SelectedIndex = 0;
                }
            }
        }

        private void MainFrm_Closed(object sender, System.EventArgs e)
        {
            Debug.Assert( (m_pStorage != null) && (m_pStorage.m_pStore != null) );

		    if( (m_pStorage != null) && (m_pStorage.m_pStore != null) )
		    {
		 		// Stores -1 when no filter is selected.
		 		m_pStorage.m_pStore.iActiveFilter = m_pCboFilter.SelectedIndex;

				ArrayList pPaths = new ArrayList();
				int iCount = m_pCboPaths.Items.Count;

                pPaths.AddRange( m_pCboPaths.Items );

				// Keeps the first 8 paths. For example, 11 entries become 8 after RemoveRange(8,
				// 3).
				if( iCount > 8 )
				{
					pPaths.RemoveRange( 8, iCount - 8 );
				}
				
				m_pStorage.m_pStore.pPaths = pPaths;
                m_pStorage.SaveToDisk();
		    }
        }

        private void _AddPathToCboBox( String psPath )
        {
            // A new path goes to the front. A path already in the list keeps its place.
            if( !m_pCboPaths.Items.Contains( psPath ) )
            {
                m_pCboPaths.Items.Insert( 0, psPath );
            }
        }

        private void m_pCboPaths_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int iIdx = m_pCboPaths.SelectedIndex;

            // Moves the chosen path to the top. Setting SelectedIndex to 0 raises this event
            // again, and the check above makes that second call do nothing.
            if( iIdx > 0 )
            {
                m_pCboPaths.BeginUpdate();

                Object pOldSelItem = m_pCboPaths.SelectedItem;

                m_pCboPaths.Items.RemoveAt( iIdx );
                m_pCboPaths.Items.Insert( 0, pOldSelItem );
                m_pCboPaths.SelectedIndex = 0;
                m_pCboPaths.EndUpdate();
            }
        }
	}
}
