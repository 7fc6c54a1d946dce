/*
 * Lets the user edit a list of pattern collections, each holding named groups of filename patterns
 * and an optional file signature. It works through two linked list boxes and two text boxes.
 * Picking a collection fills the group list, and picking a group loads its patterns and signature
 * into the text boxes, where typing sets a pending-change flag. Before a selection change, add,
 * remove or OK, _UpdateAnyChanges parses the pending text back into the group last shown; a parse
 * error restores the old selection or keeps the dialog open. Edits go straight into the ArrayList
 * given to the constructor, which GetPattCollsPtr returns, except that Restore Defaults swaps in a
 * new list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NiceMsgBox;

namespace CompilationCleaner
{
  public class FilterDlg : Form
  {
    /// <summary>
    /// The caller's list of MStorage.PattColl objects; edits change it in place, and only Restore
    /// Defaults replaces the reference.
    /// </summary>
    private ArrayList m_pColls;
    /// <summary>
    /// Signature and pattern text as last loaded into the text boxes; _UpdateAnyChanges reparses a
    /// field only when the box text differs from this copy.
    /// </summary>
    private string    m_psSig;
    private string    m_psPatts;
    private uint      m_uFlags;
    /// <summary>
    /// Collection and group whose data sits in the text boxes. They are kept because SelectedIndex
    /// already names the new item when a selection event fires, so pending edits must be written to
    /// the old one.
    /// </summary>
    private int       m_iLastColl;
    private int       m_iLastGrp;
    /// <summary>
    /// kPattChanged marks unparsed edits in the text boxes or check box; kChangeMade marks any edit
    /// since loading; kIgnoreSelChngEvent makes the next SelectedIndexChanged return at once after
    /// the code itself resets a selection.
    /// </summary>
    const uint        kPattChanged   = 1,
                      kChangeMade    = 2,
                      kIgnoreSelChngEvent = 4;

    private System.Windows.Forms.Button m_pBtnRenameGrp;
    private System.Windows.Forms.Button m_pBtnRenameColl;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ListBox m_pLbxGrps;
    private System.Windows.Forms.TextBox m_pTxbPatts;
    private System.Windows.Forms.TextBox m_pTxbSig;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button m_pBtnOK;
    private System.Windows.Forms.Button m_pBtnCancel;
    private System.Windows.Forms.ToolTip m_pTT;
    private System.Windows.Forms.ListBox m_pLbxColl;
    private System.Windows.Forms.CheckBox m_pChkBinSig;
    private System.Windows.Forms.Button m_pBtnAddColl;
    private System.Windows.Forms.Button m_pBtnRemColl;
    private System.Windows.Forms.Button m_pBtnRemGrp;
    private System.Windows.Forms.Button m_pBtnAddGrp;
    private System.Windows.Forms.Button m_pBtnDefaults;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Stores the caller's list by reference, so changes are visible to the caller. _LoadPresets
    /// must run after InitializeComponent because it fills the list boxes created there.
    /// </summary>
    public FilterDlg(ArrayList pPattColls)
    {
      m_pColls = pPattColls;
      m_uFlags = 0;
      m_iLastColl = -1;
      m_iLastGrp = -1;

      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      _LoadPresets();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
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
      this.components = new System.ComponentModel.Container();
      this.m_pLbxGrps = new System.Windows.Forms.ListBox();
      this.m_pTxbPatts = new System.Windows.Forms.TextBox();
      this.m_pTxbSig = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.m_pBtnOK = new System.Windows.Forms.Button();
      this.m_pBtnCancel = new System.Windows.Forms.Button();
      this.m_pTT = new System.Windows.Forms.ToolTip(this.components);
      this.m_pChkBinSig = new System.Windows.Forms.CheckBox();
      this.m_pLbxColl = new System.Windows.Forms.ListBox();
      this.m_pBtnAddColl = new System.Windows.Forms.Button();
      this.m_pBtnRemColl = new System.Windows.Forms.Button();
      this.m_pBtnRemGrp = new System.Windows.Forms.Button();
      this.m_pBtnAddGrp = new System.Windows.Forms.Button();
      this.m_pBtnDefaults = new System.Windows.Forms.Button();
      this.m_pBtnRenameGrp = new System.Windows.Forms.Button();
      this.m_pBtnRenameColl = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // m_pLbxGrps
      // 
      this.m_pLbxGrps.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pLbxGrps.IntegralHeight = false;
      this.m_pLbxGrps.Location = new System.Drawing.Point(4, 104);
      this.m_pLbxGrps.Name = "m_pLbxGrps";
      this.m_pLbxGrps.Size = new System.Drawing.Size(312, 95);
      this.m_pLbxGrps.TabIndex = 0;
      this.m_pLbxGrps.SelectedIndexChanged += new System.EventHandler(this.m_pLbxGrps_SelectedIndexChanged);
      // 
      // m_pTxbPatts
      // 
      this.m_pTxbPatts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pTxbPatts.Location = new System.Drawing.Point(12, 276);
      this.m_pTxbPatts.Name = "m_pTxbPatts";
      this.m_pTxbPatts.Size = new System.Drawing.Size(372, 20);
      this.m_pTxbPatts.TabIndex = 1;
      this.m_pTxbPatts.Text = "";
      this.m_pTxbPatts.TextChanged += new System.EventHandler(this.m_pTxbPatts_TextChanged);
      // 
      // m_pTxbSig
      // 
      this.m_pTxbSig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pTxbSig.Location = new System.Drawing.Point(12, 228);
      this.m_pTxbSig.MaxLength = 768;
      this.m_pTxbSig.Name = "m_pTxbSig";
      this.m_pTxbSig.Size = new System.Drawing.Size(372, 20);
      this.m_pTxbSig.TabIndex = 2;
      this.m_pTxbSig.Text = "";
      this.m_pTxbSig.TextChanged += new System.EventHandler(this.m_pTxbSig_TextChanged);
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom)));
      this.label1.Location = new System.Drawing.Point(16, 212);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(92, 16);
      this.label1.TabIndex = 3;
      this.label1.Text = "File Signature:";
      this.m_pTT.SetToolTip(this.label1, "Enter ASCII text if applicable, or pairs of hex characters separated by spaces fo" +
              "r a binary signature");
      // 
      // label2
      // 
      this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom)));
      this.label2.Location = new System.Drawing.Point(16, 260);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(140, 16);
      this.label2.TabIndex = 4;
      this.label2.Text = "File Matching Pattern(s):";
      this.m_pTT.SetToolTip(this.label2, "Enter filename pattern(s) separated by spaces (like Windows Search). Each pattern" +
              " can only have 1 \'*\' wildcard, or it can be a full name.");
      // 
      // m_pBtnOK
      // 
      this.m_pBtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_pBtnOK.Enabled = false;
      this.m_pBtnOK.Location = new System.Drawing.Point(180, 312);
      this.m_pBtnOK.Name = "m_pBtnOK";
      this.m_pBtnOK.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnOK.TabIndex = 5;
      this.m_pBtnOK.Text = "OK/Set";
      // 
      // m_pBtnCancel
      // 
      this.m_pBtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_pBtnCancel.Location = new System.Drawing.Point(316, 312);
      this.m_pBtnCancel.Name = "m_pBtnCancel";
      this.m_pBtnCancel.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnCancel.TabIndex = 6;
      this.m_pBtnCancel.Text = "Cancel";
      // 
      // m_pChkBinSig
      // 
      this.m_pChkBinSig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pChkBinSig.Location = new System.Drawing.Point(264, 212);
      this.m_pChkBinSig.Name = "m_pChkBinSig";
      this.m_pChkBinSig.Size = new System.Drawing.Size(120, 16);
      this.m_pChkBinSig.TabIndex = 10;
      this.m_pChkBinSig.Text = "Signature is in Hex";
      this.m_pTT.SetToolTip(this.m_pChkBinSig, "Check this when entering hex pairs separated by spaces (not simple ASCII)");
      this.m_pChkBinSig.Click += new System.EventHandler(this.m_pChkBinSig_Click);
      this.m_pChkBinSig.CheckedChanged += new System.EventHandler(this.m_pChkBinSig_CheckedChanged);
      // 
      // m_pLbxColl
      // 
      this.m_pLbxColl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.m_pLbxColl.Location = new System.Drawing.Point(4, 0);
      this.m_pLbxColl.Name = "m_pLbxColl";
      this.m_pLbxColl.Size = new System.Drawing.Size(312, 95);
      this.m_pLbxColl.TabIndex = 7;
      this.m_pLbxColl.SelectedIndexChanged += new System.EventHandler(this.m_pLbxColl_SelectedIndexChanged);
      // 
      // m_pBtnAddColl
      // 
      this.m_pBtnAddColl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnAddColl.Location = new System.Drawing.Point(328, 20);
      this.m_pBtnAddColl.Name = "m_pBtnAddColl";
      this.m_pBtnAddColl.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnAddColl.TabIndex = 8;
      this.m_pBtnAddColl.Text = "Add";
      this.m_pBtnAddColl.Click += new System.EventHandler(this.m_pBtnAddColl_Click);
      // 
      // m_pBtnRemColl
      // 
      this.m_pBtnRemColl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnRemColl.Location = new System.Drawing.Point(328, 44);
      this.m_pBtnRemColl.Name = "m_pBtnRemColl";
      this.m_pBtnRemColl.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnRemColl.TabIndex = 9;
      this.m_pBtnRemColl.Text = "Remove";
      this.m_pBtnRemColl.Click += new System.EventHandler(this.m_pBtnRemColl_Click);
      // 
      // m_pBtnRemGrp
      // 
      this.m_pBtnRemGrp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnRemGrp.Location = new System.Drawing.Point(328, 148);
      this.m_pBtnRemGrp.Name = "m_pBtnRemGrp";
      this.m_pBtnRemGrp.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnRemGrp.TabIndex = 12;
      this.m_pBtnRemGrp.Text = "Remove";
      this.m_pBtnRemGrp.Click += new System.EventHandler(this.m_pBtnRemGrp_Click);
      // 
      // m_pBtnAddGrp
      // 
      this.m_pBtnAddGrp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnAddGrp.Location = new System.Drawing.Point(328, 124);
      this.m_pBtnAddGrp.Name = "m_pBtnAddGrp";
      this.m_pBtnAddGrp.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnAddGrp.TabIndex = 11;
      this.m_pBtnAddGrp.Text = "Add";
      this.m_pBtnAddGrp.Click += new System.EventHandler(this.m_pBtnAddGrp_Click);
      // 
      // m_pBtnDefaults
      // 
      this.m_pBtnDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.m_pBtnDefaults.Location = new System.Drawing.Point(8, 312);
      this.m_pBtnDefaults.Name = "m_pBtnDefaults";
      this.m_pBtnDefaults.Size = new System.Drawing.Size(100, 20);
      this.m_pBtnDefaults.TabIndex = 13;
      this.m_pBtnDefaults.Text = "Restore Defaults";
      this.m_pBtnDefaults.Click += new System.EventHandler(this.m_pBtnDefaults_Click);
      // 
      // m_pBtnRenameGrp
      // 
      this.m_pBtnRenameGrp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnRenameGrp.Location = new System.Drawing.Point(328, 172);
      this.m_pBtnRenameGrp.Name = "m_pBtnRenameGrp";
      this.m_pBtnRenameGrp.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnRenameGrp.TabIndex = 14;
      this.m_pBtnRenameGrp.Text = "Rename";
      this.m_pBtnRenameGrp.Click += new System.EventHandler(this.m_pBtnRenameGrp_Click);
      // 
      // m_pBtnRenameColl
      // 
      this.m_pBtnRenameColl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.m_pBtnRenameColl.Location = new System.Drawing.Point(328, 68);
      this.m_pBtnRenameColl.Name = "m_pBtnRenameColl";
      this.m_pBtnRenameColl.Size = new System.Drawing.Size(64, 20);
      this.m_pBtnRenameColl.TabIndex = 14;
      this.m_pBtnRenameColl.Text = "Rename";
      this.m_pBtnRenameColl.Click += new System.EventHandler(this.m_pBtnRenameColl_Click);
      // 
      // label3
      // 
      this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.label3.Location = new System.Drawing.Point(328, 4);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(64, 12);
      this.label3.TabIndex = 15;
      this.label3.Text = "Collection:";
      this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // label4
      // 
      this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.label4.Location = new System.Drawing.Point(328, 108);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(64, 12);
      this.label4.TabIndex = 16;
      this.label4.Text = "Groups:";
      this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // FilterDlg
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(396, 339);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.m_pBtnRenameGrp);
      this.Controls.Add(this.m_pBtnDefaults);
      this.Controls.Add(this.m_pBtnRemGrp);
      this.Controls.Add(this.m_pBtnAddGrp);
      this.Controls.Add(this.m_pChkBinSig);
      this.Controls.Add(this.m_pBtnRemColl);
      this.Controls.Add(this.m_pBtnAddColl);
      this.Controls.Add(this.m_pLbxColl);
      this.Controls.Add(this.m_pBtnCancel);
      this.Controls.Add(this.m_pBtnOK);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.m_pTxbSig);
      this.Controls.Add(this.m_pTxbPatts);
      this.Controls.Add(this.m_pLbxGrps);
      this.Controls.Add(this.m_pBtnRenameColl);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(400, 360);
      this.Name = "FilterDlg";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Filters";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.FilterDlg_Closing);
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Returns the list being edited; read it after the dialog closes, since Restore Defaults
    /// replaces the reference passed to the constructor.
    /// </summary>
    public ArrayList GetPattCollsPtr()
    {
      return m_pColls;
    }

    /// <summary>
    /// Refills the collection list and selects the first entry, which through the selection events
    /// fills the group list and text boxes. Setting those texts fires TextChanged, so the flags are
    /// zeroed and OK disabled afterward to start with no change recorded. An empty list leaves both
    /// boxes empty.
    /// </summary>
    private void _LoadPresets()
    {
      Debug.Assert(m_pColls != null);

      if (m_pColls != null)
      {
        m_pLbxColl.Items.Clear();
        m_pLbxGrps.Items.Clear();
        MStorage.PattColl   pColl;
        int                 n, nLen = m_pColls.Count;

        if (nLen > 0)
        {
          for(n = 0; n < nLen; n++)
          {
            pColl = m_pColls[n] as MStorage.PattColl;
            m_pLbxColl.Items.Add(pColl.psName);
          }

          m_pLbxColl.SelectedIndex = 0;

          m_uFlags = 0;
          m_pBtnOK.Enabled = false;
        }
      }
    }

    /// <summary>
    /// When kPattChanged is set, parses the text box contents back into the group at m_iLastColl
    /// and m_iLastGrp, returning true when nothing is left to save. On a parse error it shows a
    /// message and returns false with kPattChanged still set, so callers abandon their action and
    /// the next attempt parses again.
    /// </summary>
    private bool _UpdateAnyChanges()
    {
      if ((m_uFlags & kPattChanged) != 0)
      {
        Debug.Assert((m_uFlags & kIgnoreSelChngEvent) == 0);

        MStorage.PattColl   pColl;
        MStorage.PattGroup  pGroup;
        string              psSig, psPatts, psMsg;
        int                 iColl = m_iLastColl,
                            iGrp  = m_iLastGrp;

        Debug.Assert(iColl >= 0 && iGrp >= 0);

        if (iColl >= 0 && iGrp >= 0)
        {
          pColl = m_pColls[iColl] as MStorage.PattColl;
          pGroup = pColl.pGroups[iGrp] as MStorage.PattGroup;

          psSig = m_pTxbSig.Text;
          psPatts = m_pTxbPatts.Text;


          //  try parsing any changed items
          if (!psPatts.Equals(m_psPatts))
          {
            // The ref argument lets the parser replace pGroup.aPattStrs directly when parsing
            // succeeds.
            psMsg = ParsePattStrings( psPatts, ref pGroup.aPattStrs );
            if (psMsg != null)
            {
              MsgBox.Exclaim(this, psMsg, this.Text);
              return false;
            }
            //  patterns are part of the user's concatenated pattern string;
            // if we change the group's patterns, it means that the concatenated
            // string must be rebuilt.
            _ReConcatAllPattStrings( pColl );
          }
          
          // The signature is parsed only when its text changed; the assignment inside the
          // condition keeps the error message for display.
          if (!psSig.Equals(m_psSig) && (psMsg = ParseSignature(psSig, m_pChkBinSig.Checked, ref pGroup.aSig)) != null)
          {
            MsgBox.Exclaim(this, psMsg, this.Text);
            return false;
          }

          // The hex flag is stored even when the text is unchanged, since clicking the check box
          // alone also sets kPattChanged.
          pGroup.bBinSig = m_pChkBinSig.Checked;

          // Cleared only once both parts have parsed.
          m_uFlags &= ~kPattChanged;
          return true;
        }
        else
          //  nothing is currently being edited
          return true;
      }
      else
        //  no changes were made that need to be parsed
        return true;
    }

    /// <summary>
    /// Rebuilds psAllPatts by joining each group's patterns with single spaces, skipping groups
    /// with no pattern array. Example: groups holding {"*.obj","*.pdb"} and {"*.ilk"} give "*.obj
    /// *.pdb *.ilk", the trailing space removed by Trim.
    /// </summary>
    static private void _ReConcatAllPattStrings( MStorage.PattColl pColl )
    {
      MStorage.PattGroup  pGroup;
      StringBuilder       sb = new StringBuilder( 256 );
      int                 g, x;

      for(g = 0; g < pColl.pGroups.Count; g++)
      {
        pGroup = pColl.pGroups[g] as MStorage.PattGroup;
        if (pGroup.aPattStrs != null)
        {
          for(x = 0; x < pGroup.aPattStrs.Length; x++)
          {
            sb.Append( pGroup.aPattStrs[x] );
            sb.Append(' ');
          }
        }
      }

      pColl.psAllPatts = sb.ToString().Trim();
    }

    /// <summary>
    /// Turns signature text into bytes and returns null on success or an error message on failure;
    /// pSigArr changes only on success or empty input. Empty text clears the signature after a
    /// warning and still counts as success.
    /// </summary>
    static private string ParseSignature( string psSig, bool bBinHex, ref byte[] pSigArr )
    {
      Debug.Assert(psSig != null);

      if (psSig.Length == 0)
      {
        pSigArr = null;

        MsgBox.Exclaim("Files found without signature checks may not be what their extensions suggest!", "WARNING:");

        return null;
      }
      
      const int     kMaxSigLen = 256;
      string        psRes = null;
      // Sized to the input length, which bounds the output: each stored byte comes from at least
      // one input character.
      byte[]        aBytes, aBuf = new byte[psSig.Length];
      char[]        atok;
      int           n, iOut = 0;
      string[]      aHex;
      uint          comp;
      
      aBuf.Initialize();

      // Hex mode: tokens split on space, comma, tab or colon are each read as one hex number, so
      // "4D 5A" gives bytes 77 and 90, while "1FF" (511) fails as not a byte. An empty token, as
      // from two spaces in a row, makes uint.Parse throw, and the catch turns that into the
      // returned message.
      if (bBinHex)
      {
        //  hex sequence
        aHex = psSig.Split(" ,\t:".ToCharArray());
        try
        {
          for(n = 0; n < aHex.Length && psRes == null; n++)
          {
            comp = uint.Parse(aHex[n], System.Globalization.NumberStyles.HexNumber);
            if (comp > 255)
              psRes = "not composed of hex byte sequences";
            else
              aBuf[iOut++] = (byte)comp;
          }
        }
        catch(Exception e)
        {
          return "Error parsing signature \"" + psSig + "\"\r\n" + e.Message;
        }

        // In hex mode the 256-byte limit is checked on the bytes produced, after the loop.
        if (psRes == null && iOut > kMaxSigLen)
          psRes = "longer than 256-byte maximum allowed";
      }
      else
      {
        //  simple ASCII string
        if (psSig.Length > kMaxSigLen)
        {
          psRes = "longer than 256-byte maximum allowed";
        }
        else
        {
          // ASCII mode: each character from 32 to 126 becomes its own code, so "PK" gives 80 and
          // 75; any other character, tab or non-ASCII included, is rejected.
          atok = psSig.ToCharArray();

          for(n = 0; n < atok.Length && psRes == null; n++)
          {
            if (atok[n] < 32 || atok[n] > 126)
              psRes = "not all printable ASCII. To enter non-printables, use the hex entry method";
            else
              aBuf[iOut++] = (byte)(atok[n]);
          }
        }
      }

      if (psRes == null)
      {
        if (iOut > 0)
        {
          // Copies just the used part of aBuf into an exactly sized array.
          aBytes = new byte[iOut];
          aBytes.Initialize();
          //  copy from local buffer to output buffer
          for(n = 0; n < iOut; n++)
            aBytes[n] = aBuf[n];
          pSigArr = aBytes;
          return null;
        }

        psRes = "not composed of hex byte sequences";
      }

      // Failures read as: Signature "<text>" is <reason>.
      return "Signature \"" + psSig + "\" is " + psRes;
    }

    /// <summary>
    /// Splits the pattern text on space, comma, tab or colon and checks each part. On success it
    /// stores the trimmed parts in aPatts and returns null; on failure it returns a message and
    /// leaves aPatts as it was, except that blank input sets it to null.
    /// </summary>
    static private string ParsePattStrings( string psPatts, ref string[] aPatts )
    {
      Debug.Assert(psPatts != null);

      psPatts = psPatts.Trim();

      if (psPatts.Length == 0)
      {
        aPatts = null;
        return "At least 1 pattern must be specified";
      }

      char[]              aIllegal;
      string[]            aParts = psPatts.Split(" ,\t:".ToCharArray());
      int                 n, i;
      string              part, psRes = null;
      bool                bStar;

      // Characters refused in a pattern; ':' is also a separator, so it is split away before this
      // check.
      aIllegal = new char[ 6 ];
      aIllegal.Initialize();
      aIllegal[0] = '?';
      aIllegal[1] = '/';
      aIllegal[2] = '\\';
      aIllegal[3] = '|';
      aIllegal[4] = '"';
      aIllegal[5] = ':';

      for(n = 0; n < aParts.Length && psRes == null; n++)
      {
        part = aParts[n].Trim();
        if (part.IndexOfAny(aIllegal) >= 0)
        {
          psRes = "an illegal filename character.";
        }
        else
        {
          bStar = false;
          i = 0;
          // Scans for '*' starting just past the previous find: the first find sets bStar, a
          // second fails the part. For "a*b*" the finds at 1 and 3 give the error; for "*.txt" the
          // search from index 1 finds none and exits.
          while (psRes == null)
          {
            i = part.IndexOf('*', i);
            if (i < 0)
              break;
            i++;
            //  only one star is allowed per pattern
            if (bStar)
            {
              psRes = "more than one '*' wildcard, which is not allowed.";
            }
            else
            {
              bStar = true;
              if (i >= part.Length)
                break;
            }
          }

          // A bare "*" is refused; a single star with other text, such as "*.obj", passes.
          if (psRes == null && bStar && part.Length == 1)
            psRes = "only a wild character, which is invalid";

          if (psRes == null)
            aParts[n] = part;
        }
      }

      if (psRes != null)
        return "A pattern in \"" + psPatts + "\" contains " + psRes;

      aPatts = aParts;
      return null;
    }

    /// <summary>
    /// Before switching collections, pending edits are saved; if that fails, the old index is put
    /// back with kIgnoreSelChngEvent set, so the nested event it raises returns at once. On success
    /// the group list is rebuilt and its first entry selected, which loads that group into the text
    /// boxes.
    /// </summary>
    private void m_pLbxColl_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if ((m_uFlags & kIgnoreSelChngEvent) != 0)
      {
        m_uFlags &= ~kIgnoreSelChngEvent;
        return;
      }

      if (!_UpdateAnyChanges())
      {
        if (m_pLbxColl.SelectedIndex != m_iLastColl)
        {
          m_uFlags |= kIgnoreSelChngEvent;
          m_pLbxColl.SelectedIndex = m_iLastColl;
        }
        return;
      }

      m_pLbxGrps.Items.Clear();

      MStorage.PattColl       pColl;

      int                     indColl, n, nLen;
      MStorage.PattGroup      pGroup;

      indColl = m_pLbxColl.SelectedIndex;

      if (indColl >= 0)
      {
        Debug.Assert( indColl <= m_pColls.Count );

        pColl = m_pColls[indColl] as MStorage.PattColl;
        nLen = pColl.pGroups.Count;

        for(n = 0; n < nLen; n++)
        {
          pGroup = pColl.pGroups[n] as MStorage.PattGroup;
          m_pLbxGrps.Items.Add( pGroup.psName );
        }

        m_pLbxGrps.SelectedIndex = 0;
      }

      m_iLastColl = indColl;

      m_pBtnRemColl.Enabled = m_pLbxColl.Items.Count > 0;
    }

    /// <summary>
    /// Saves pending edits first and, on failure, restores the previous group the same way the
    /// collection list does. Otherwise it records the new group as the one being edited and fills
    /// the text boxes, the check box and the cached copies from it.
    /// </summary>
    private void m_pLbxGrps_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if ((m_uFlags & kIgnoreSelChngEvent) != 0)
      {
        m_uFlags &= ~kIgnoreSelChngEvent;
        return;
      }

      if (!_UpdateAnyChanges())
      {
        if (m_pLbxGrps.SelectedIndex != m_iLastGrp)
        {
          m_uFlags |= kIgnoreSelChngEvent;
          m_pLbxGrps.SelectedIndex = m_iLastGrp;
        }
        return;
      }

      m_pBtnRemGrp.Enabled = m_pLbxGrps.Items.Count > 0;

      MStorage.PattColl   pColl;
      MStorage.PattGroup  pGroup;
      StringBuilder       sb;
      int                 indColl, indGrp = m_pLbxGrps.SelectedIndex, n, k;

      //  save cached state
      m_iLastGrp = indGrp;

      if (indGrp >= 0)
      {
        indColl = m_pLbxColl.SelectedIndex;

        if (indColl < 0)
          return;

        pColl = m_pColls[indColl] as MStorage.PattColl;

        Debug.Assert(indGrp <= pColl.pGroups.Count);

        pGroup = pColl.pGroups[indGrp] as MStorage.PattGroup;

        //  show whether pattern sig is binary
        m_pChkBinSig.Checked = pGroup.bBinSig;

        // A group with no patterns gets empty boxes while the cached copies hold other text and
        // kPattChanged stays set. Leaving the group then parses the empty patterns, which fails,
        // so the user must enter patterns first.
        if (pGroup.aPattStrs == null)
        {
          //  must specify seemingly impossible char set, so that nothing matches
          //  do not allow an empty (all entries) match
          m_pTxbPatts.Clear();
          m_pTxbSig.Clear();
          m_psSig = "Z*Z*Z*Z?Z";
          m_psPatts = "*********";
          m_uFlags |= kPattChanged;
          return;
        }
        else
        {
          sb = new StringBuilder(256);

          for(n = 0; n < pGroup.aPattStrs.Length; n++)
          {
            sb.Append( pGroup.aPattStrs[n] );
            sb.Append(' ');
          }

          // Drops the space added after the last pattern.
          sb.Length--;

          m_psPatts = sb.ToString();
          m_pTxbPatts.Text = m_psPatts;

          sb.Length = 0;
          
          //  show signature
          if (pGroup.bBinSig && pGroup.aSig != null)
          {
            // Binary signatures show as two-digit uppercase hex bytes separated by spaces, the
            // form the hex parser reads back; bytes 77 and 90 become "4D 5A". Text signatures show
            // each byte as its character.
            for(n = 0; n < pGroup.aSig.Length; n++)
            {
              sb.Append( pGroup.aSig[n].ToString("X2") );
              sb.Append(' ');
            }

            sb.Length--;
          }
          else
          {
            if (pGroup.aSig != null)
              for(k = 0; k < pGroup.aSig.Length; k++)
                sb.Append( (char)(pGroup.aSig[k]) );
          }

          m_psSig = sb.ToString();

          m_pTxbSig.Text = m_psSig;
        }
      }
      else
      {
        m_pTxbPatts.Clear();
        m_pTxbSig.Clear();
        m_psSig = null;
        m_pChkBinSig.Checked = false;
      }

      // Filling the boxes fired TextChanged, which set kPattChanged; clearing it here keeps
      // freshly loaded data from counting as an edit.
      m_uFlags &= ~kPattChanged;
    }

    /// <summary>
    /// Any typing marks the group for reparsing and enables OK.
    /// </summary>
    private void m_pTxbSig_TextChanged(object sender, System.EventArgs e)
    {
      m_uFlags |= (kPattChanged | kChangeMade);
      m_pBtnOK.Enabled = true;
    }

    /// <summary>
    /// Click, not CheckedChanged, marks the edit, because CheckedChanged also fires when a group
    /// load sets Checked in code.
    /// </summary>
    private void m_pChkBinSig_Click(object sender, System.EventArgs e)
    {
      m_uFlags |= (kPattChanged | kChangeMade);
      m_pBtnOK.Enabled = true;
    }

    private void m_pTxbPatts_TextChanged(object sender, System.EventArgs e)
    {
      m_uFlags |= (kPattChanged | kChangeMade);
      m_pBtnOK.Enabled = true;
    }

    /// <summary>
    /// Replaces the edited list with a new default one and reloads. kPattChanged is cleared first
    /// so the reload won't write the old group's pending text into the new list; kChangeMade and OK
    /// are set afterward because _LoadPresets resets both.
    /// </summary>
    private void m_pBtnDefaults_Click(object sender, System.EventArgs e)
    {
      m_pColls = MStorage.CreateDefaultPatterns();
      m_uFlags &= ~kPattChanged;
      _LoadPresets();
      m_uFlags |= kChangeMade;
      m_pBtnOK.Enabled = true;
    }

    /// <summary>
    /// Cancel closes without validation; any other close is stopped if pending edits fail to parse,
    /// leaving the dialog open for correction.
    /// </summary>
    private void FilterDlg_Closing(object sender, System.ComponentModel.CancelEventArgs pCancelArgs)
    {
      if (this.DialogResult == DialogResult.Cancel)
        return;

      pCancelArgs.Cancel = !_UpdateAnyChanges();
    }

    /// <summary>
    /// Refuses to remove the only collection. Pending edits are saved before removal, while
    /// m_iLastColl still indexes the right entry. Afterward the same index names the next entry,
    /// and removing the last wraps to 0: with three entries, removing index 2 selects 0, while
    /// removing index 1 selects what was index 2.
    /// </summary>
    private void m_pBtnRemColl_Click(object sender, System.EventArgs e)
    {
      int nOldCount = m_pLbxColl.Items.Count;

      Debug.Assert(nOldCount == m_pColls.Count);

      if (nOldCount <= 1)
      {
        MsgBox.Info(this, @"Cannot remove all patterns, else this app cannot function", this.Text);
        return;
      }

      if (!_UpdateAnyChanges())
        return;

      int index = m_pLbxColl.SelectedIndex;

      if (index >= 0)
      {
        m_pColls.RemoveAt( index );
        m_pLbxColl.Items.RemoveAt( index );
        
        if (index >= nOldCount-1)
          index = 0;

        m_pLbxColl.SelectedIndex = index;
      }
    }

    /// <summary>
    /// Asks for a name and a second text; when both are non-empty it appends a collection holding
    /// one group with uSigID 0 and an empty concatenated pattern string, then selects it, which
    /// loads that group for editing.
    /// </summary>
    private void m_pBtnAddColl_Click(object sender, System.EventArgs e)
    {
      if (!_UpdateAnyChanges())
      {
        return;
      }

      AddDlg pDlg;
      MStorage.PattColl coll;
      pDlg = new AddDlg(true, "New Collection's Name:", "Add New Collection of Pattern Groups");
      if (pDlg.ShowDialog(this) == DialogResult.OK)
      {
        string psTag, psPatts = null;
        psTag = pDlg.GetText1();
        if (psTag.Length > 0)
        {
          psPatts = pDlg.GetText2();
          if (psPatts.Length > 0)
          {
            int indColl = m_pColls.Count;

            Debug.Assert(indColl != 0 && indColl == m_pLbxColl.Items.Count);

            MStorage.PattGroup  group = new MStorage.PattGroup();
            group.psName = psPatts;
            group.uSigID = 0;
            ArrayList algs = new ArrayList();
            algs.Add(group);

            //  add with NO patterns. Let the end-user enter his own
            coll = new MStorage.PattColl(psTag, "", algs);
            m_pColls.Add(coll);
            m_pLbxColl.Items.Add(psTag);

            m_pLbxColl.SelectedIndex = indColl;
          }
        }
      }
    }

    /// <summary>
    /// Changes only the name of the selected collection and its list entry; pending pattern edits
    /// are untouched, so no save runs first.
    /// </summary>
    private void m_pBtnRenameColl_Click(object sender, System.EventArgs e)
    {
      AddDlg pDlg;
      MStorage.PattColl coll;
      pDlg = new AddDlg(false, "Collection's New Name:", "Rename Pattern Collection");
      if (pDlg.ShowDialog(this) == DialogResult.OK)
      {
        string psTag;
        psTag = pDlg.GetText1();
        if (psTag.Length > 0)
        {
          int indColl = m_pLbxColl.SelectedIndex;

          Debug.Assert(indColl >= 0 && indColl < m_pColls.Count);

          coll = m_pColls[indColl] as MStorage.PattColl;

          coll.psName = psTag;
          
          m_pLbxColl.Items[indColl] = psTag;

          m_uFlags |= kChangeMade;
          m_pBtnOK.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Refuses to remove a collection's only group; otherwise saves pending edits, removes the
    /// selected group, rebuilds psAllPatts and picks the next group, wrapping to 0 after the last
    /// as collection removal does.
    /// </summary>
    private void m_pBtnRemGrp_Click(object sender, System.EventArgs e)
    {
      if (m_pColls.Count == 0)
        return;

      int                         indColl = m_pLbxColl.SelectedIndex;

      Debug.Assert(indColl >= 0 && indColl < m_pColls.Count);

      MStorage.PattColl           coll = m_pColls[indColl] as MStorage.PattColl;
      int                         nCount = coll.pGroups.Count;

      if (nCount <= 1)
      {
        MsgBox.Info(this, @"Cannot remove all patterns, else this group becomes invalid", this.Text);
        return;
      }

      if (!_UpdateAnyChanges())
        return;

      int index = m_pLbxGrps.SelectedIndex;

      if (index >= 0)
      {
        coll.pGroups.RemoveAt( index );
        _ReConcatAllPattStrings( coll );

        m_pLbxGrps.Items.RemoveAt( index );
        
        if (index >= nCount-1)
          index = 0;

        m_pLbxGrps.SelectedIndex = index;
      }
    }

    /// <summary>
    /// uSigID is set to the group count before adding, which is the new group's index and is then
    /// used to select it. Its patterns are not set here; if they stay null, selecting it hits the
    /// empty-pattern branch of the group handler.
    /// </summary>
    private void m_pBtnAddGrp_Click(object sender, System.EventArgs e)
    {
      if (!_UpdateAnyChanges())
      {
        return;
      }

      AddDlg pDlg;
      MStorage.PattGroup group;
      MStorage.PattColl coll;
      pDlg = new AddDlg(false, "New Pattern Group's Name:", "Add New Pattern Group");
      if (pDlg.ShowDialog(this) == DialogResult.OK)
      {
        string psTag;
        psTag = pDlg.GetText1();
        if (psTag.Length > 0)
        {
          int indColl = m_pLbxColl.SelectedIndex;

          Debug.Assert(indColl >= 0 && indColl < m_pColls.Count);

          coll = m_pColls[indColl] as MStorage.PattColl;

          group = new MStorage.PattGroup();
          group.psName = psTag;
          group.uSigID = (uint)coll.pGroups.Count;

          coll.pGroups.Add(group);
          _ReConcatAllPattStrings( coll );
          
          m_pLbxGrps.Items.Add(psTag);

          Debug.Assert( m_pLbxGrps.Items.Count == coll.pGroups.Count );

          m_pLbxGrps.SelectedIndex = (int)(group.uSigID);
        }
      }
    }

    /// <summary>
    /// Renames the selected group in its object and list entry and marks a change so OK is enabled.
    /// </summary>
    private void m_pBtnRenameGrp_Click(object sender, System.EventArgs e)
    {
      AddDlg pDlg;
      pDlg = new AddDlg(false, "Pattern Group's New Name:", "Rename Pattern Group");
      if (pDlg.ShowDialog(this) == DialogResult.OK)
      {
        string psTag;
        psTag = pDlg.GetText1();
        Debug.Assert(psTag != null && psTag.Length > 0);
        if (psTag.Length > 0)
        {
          int indColl = m_pLbxColl.SelectedIndex,
              indGrp = m_pLbxGrps.SelectedIndex;

          Debug.Assert(indColl >= 0 && indColl < m_pColls.Count);

          MStorage.PattColl coll = m_pColls[indColl] as MStorage.PattColl;
          MStorage.PattGroup  group = coll.pGroups[indGrp] as MStorage.PattGroup;

          group.psName = psTag;
          
          m_pLbxGrps.Items[indGrp] = psTag;

          m_uFlags |= kChangeMade;
          m_pBtnOK.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Shows hex mode by drawing the signature text in the highlight color; this runs for both user
    /// clicks and group loads.
    /// </summary>
    private void m_pChkBinSig_CheckedChanged(object sender, System.EventArgs e)
    {
      if (m_pChkBinSig.Checked)
      {
        m_pTxbSig.ForeColor = System.Drawing.SystemColors.Highlight;
      }
      else
      {
        m_pTxbSig.ForeColor = System.Drawing.SystemColors.ControlText;
      }
    }
  }
}
