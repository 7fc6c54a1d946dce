/*
 * Static helpers over MessageBox.Show, grouped by icon: Information, Error, Exclamation and
 * Question. Each overload fixes its group's icon and passes on the message, the caption, an
 * optional owner window and the button choices, then returns the DialogResult that MessageBox.Show
 * produces. The class keeps no state, so calls need no order. Button sets and default buttons come
 * in as plain ints and are cast to the MessageBoxButtons and MessageBoxDefaultButton enums, so
 * callers must pass those enums' underlying values.
 */
using System.Windows.Forms;

namespace NiceMsgBox
{
    public class MsgBox
    {
        #region Info
        /// <summary>
        /// Passes null as the caption and always shows only an OK button.
        /// </summary>
        public static DialogResult Info(string psMsg)
        {
            return MessageBox.Show(psMsg, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult Info(string psMsg, string psCapt)
        {
            return MessageBox.Show(psMsg, psCapt, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// The int is cast to MessageBoxButtons without any range check, so 1 gives OKCancel and 4
        /// gives YesNo; values outside the enum go straight on to MessageBox.Show.
        /// </summary>
        public static DialogResult Info(string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Information);
        }
        /// <summary>
        /// The owner's own Text becomes the caption, so pOwner must be a non-null Control, such as
        /// a Form, for the cast and the property read to succeed.
        /// </summary>
        public static DialogResult Info(IWin32Window pOwner, string psMsg)
        {
            return MessageBox.Show(pOwner, psMsg, ((Control)pOwner).Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult Info(IWin32Window pOwner, string psMsg, string psCapt)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult Info(IWin32Window pOwner, string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Information);
        }
        /// <summary>
        /// defBtn is cast to MessageBoxDefaultButton, whose values are 0, 256 and 512 rather than
        /// 0, 1 and 2; passing 256 makes the second button the default.
        /// </summary>
        public static DialogResult Info(IWin32Window pOwner, string psMsg, string psCapt, int btns, int defBtn)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Information, (MessageBoxDefaultButton)defBtn);
        }
        #endregion
        #region Error
        /// <summary>
        /// The Error overloads follow the Info ones but use the Error icon, and none of them takes
        /// its caption from the owner window.
        /// </summary>
        public static DialogResult Error(string psMsg)
        {
            return MessageBox.Show(psMsg, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult Error(string psMsg, string psCapt)
        {
            return MessageBox.Show(psMsg, psCapt, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult Error(string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Error);
        }
        public static DialogResult Error(IWin32Window pOwner, string psMsg, string psCapt)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static DialogResult Error(IWin32Window pOwner, string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Error);
        }
        public static DialogResult Error(IWin32Window pOwner, string psMsg, string psCapt, int btns, int defBtn)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Error, (MessageBoxDefaultButton)defBtn);
        }
        #endregion
        #region Exclaim
        /// <summary>
        /// These mirror the Error overloads, with the Exclamation icon in their place.
        /// </summary>
        public static DialogResult Exclaim(string psMsg)
        {
            return MessageBox.Show(psMsg, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public static DialogResult Exclaim(string psMsg, string psCapt)
        {
            return MessageBox.Show(psMsg, psCapt, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public static DialogResult Exclaim(string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Exclamation);
        }
        public static DialogResult Exclaim(IWin32Window pOwner, string psMsg, string psCapt)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public static DialogResult Exclaim(IWin32Window pOwner, string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Exclamation);
        }
        public static DialogResult Exclaim(IWin32Window pOwner, string psMsg, string psCapt, int btns, int defBtn)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Exclamation, (MessageBoxDefaultButton)defBtn);
        }
        #endregion
        #region Question
        /// <summary>
        /// Every Question overload needs a button set, and the caller reads the answer from the
        /// result; with btns 4 it is DialogResult.Yes or DialogResult.No.
        /// </summary>
        public static DialogResult Question(string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Question);
        }
        public static DialogResult Question(IWin32Window pOwner, string psMsg, string psCapt, int btns)
        {
            return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Question);
        }
        /// <summary>
        /// With btns 4 and defBtn 256, No is the default button, so pressing Enter returns
        /// DialogResult.No.
        /// </summary>
        public static DialogResult Question(IWin32Window pOwner, string psMsg, string psCapt, int btns, int defBtn)
		{
			return MessageBox.Show(pOwner, psMsg, psCapt, (MessageBoxButtons)btns, MessageBoxIcon.Question, (MessageBoxDefaultButton)defBtn);
		}
        #endregion
    }
}
