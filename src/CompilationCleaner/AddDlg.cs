/*
 * Modal dialog that asks for one name, or for two when it is built with two text boxes, and lets
 * an OK close through only once every visible box is filled. The constructor builds the controls
 * and then sets the label, caption and visibility. The Closing handler checks the input and copies
 * it into fields that GetText1 and GetText2 read after the dialog has returned OK.
 */
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace CompilationCleaner
{
	public class AddDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_pLbl1;
		private System.Windows.Forms.Label m_pLbl2;
		private System.Windows.Forms.TextBox m_pTxbName1;
		private System.Windows.Forms.TextBox m_pTxbName2;
		private System.Windows.Forms.Button m_pBtnOK;
		private System.Windows.Forms.Button m_pBtnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Decides whether the second box is shown and must be filled; it is set before
		/// InitializeComponent and read again on closing.
		/// </summary>
		private bool	m_b2TextBoxes ;
		private string	m_psText1 ;
		private string	m_psText2 ;

		public AddDlg( bool b2Textboxes, string psLabel1, string psCapt )
		{
			//
			// Required for Windows Form Designer support
			//
			
			m_b2TextBoxes = b2Textboxes ;

			InitializeComponent();

			// Must run after InitializeComponent, since the labels and boxes it touches are
			// created there.
			_InitLabels( b2Textboxes, psLabel1, psCapt ) ;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor
		/// </summary>
		private void InitializeComponent()
		{
			this.m_pLbl1 = new Label();
			this.m_pLbl2 = new Label();
			this.m_pTxbName1 = new TextBox();
			this.m_pTxbName2 = new TextBox();
			this.m_pBtnOK = new Button();
			this.m_pBtnCancel = new Button();
			this.SuspendLayout();
			// 
			// m_pLbl1
			// 
			this.m_pLbl1.Location = new Point(12, 8);
			this.m_pLbl1.Name = "m_pLbl1";
			this.m_pLbl1.Size = new Size(216, 16);
			this.m_pLbl1.TabIndex = 0;
			// 
			// m_pLbl2
			// 
			this.m_pLbl2.Location = new Point(12, 60);
			this.m_pLbl2.Name = "m_pLbl2";
			this.m_pLbl2.Size = new Size(216, 16);
			this.m_pLbl2.TabIndex = 1;
			// 
			// m_pTxbName1
			// 
			this.m_pTxbName1.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			this.m_pTxbName1.Location = new Point(8, 24);
			this.m_pTxbName1.Name = "m_pTxbName1";
			this.m_pTxbName1.Size = new Size(292, 20);
			this.m_pTxbName1.TabIndex = 2;
			this.m_pTxbName1.Text = "";
			// 
			// m_pTxbName2
			// 
			this.m_pTxbName2.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			this.m_pTxbName2.Location = new Point(8, 76);
			this.m_pTxbName2.Name = "m_pTxbName2";
			this.m_pTxbName2.Size = new Size(292, 20);
			this.m_pTxbName2.TabIndex = 2;
			this.m_pTxbName2.Text = "";
			// 
			// m_pBtnOK
			// 
			this.m_pBtnOK.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.m_pBtnOK.DialogResult = DialogResult.OK;
			this.m_pBtnOK.Location = new Point(108, 104);
			this.m_pBtnOK.Name = "m_pBtnOK";
			this.m_pBtnOK.Size = new Size(64, 20);
			this.m_pBtnOK.TabIndex = 3;
			this.m_pBtnOK.Text = "OK";
			// 
			// m_pBtnCancel
			// 
			this.m_pBtnCancel.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.m_pBtnCancel.DialogResult = DialogResult.Cancel;
			this.m_pBtnCancel.Location = new Point(212, 104);
			this.m_pBtnCancel.Name = "m_pBtnCancel";
			this.m_pBtnCancel.Size = new Size(68, 20);
			this.m_pBtnCancel.TabIndex = 4;
			this.m_pBtnCancel.Text = "Cancel";
			// 
			// AddDlg
			// 
			this.AcceptButton = this.m_pBtnOK;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.m_pBtnCancel;
			this.ClientSize = new Size(308, 127);
			this.Controls.Add(this.m_pBtnCancel);
			this.Controls.Add(this.m_pBtnOK);
			this.Controls.Add(this.m_pTxbName1);
			this.Controls.Add(this.m_pTxbName2);
			this.Controls.Add(this.m_pLbl2);
			this.Controls.Add(this.m_pLbl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(316, 152);
			this.Name = "AddDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Closing += new CancelEventHandler(this.AddDlg_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		private void  _InitLabels( bool b2Textboxes, string psLabel1, string psCaption )
		{
			m_pLbl1.Text	= psLabel1 ;
			m_pLbl2.Text	= "First Pattern Group's Name:" ; 
			this.Text	= psCaption ;

			m_pLbl2.Visible			= b2Textboxes ;
			m_pTxbName2.Visible		= b2Textboxes ;
		}

		private void AddDlg_Closing(object sender, CancelEventArgs pCancelArgs) 
		{
			// Only an OK close is checked; Cancel, Escape or the close box end the dialog without
			// validation.
			if( DialogResult.OK == this.DialogResult )
			{
				if (m_pTxbName1.Text.Length != 0) 
				{
					m_psText1 = m_pTxbName1.Text ;

					if( true == m_b2TextBoxes )
					{
						if( m_pTxbName2.Text.Length != 0 )
						{
							m_psText2	 = m_pTxbName2.Text ;
						}
						else 
						{
							NiceMsgBox.MsgBox.Exclaim( this, "You need to enter a name for the Pattern Collection", Text) ;
							// Cancelling the close keeps the dialog open so the user can fill the
							// box; the first name already stored is overwritten on the next OK.
							pCancelArgs.Cancel = true;
						}
					}
				}
				else 
				{
					NiceMsgBox.MsgBox.Exclaim( this, "You need to enter a name", Text) ;
					pCancelArgs.Cancel = true;
				}
			}
		}

		public string GetText1()
		{
			// Filled only after the dialog closed with OK; an earlier call fails the assertion in
			// debug builds and returns null otherwise.
			Debug.Assert( null != m_psText1 && 0 != m_psText1.Length ) ; 
			return m_psText1 ;
		}

		public string GetText2()
		{
			Debug.Assert( null != m_psText2 && 0 != m_psText2.Length ) ; 
			return m_psText2 ;
		}
	}
}
