/*
 * Shows standard WinForms message boxes with one fixed caption. Information adds an OK button and
 * the information icon, and both methods return the user's DialogResult.
 */
using System.Windows.Forms;

namespace WelviVio.Controls
{
    /// <summary>
    /// 提示框
    /// </summary>
    public static class HYMessageBox
    {
        private const string Caption = "提示";

        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text, Caption);
        }

        public static DialogResult Information(string text)
        {
            return MessageBox.Show(text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
