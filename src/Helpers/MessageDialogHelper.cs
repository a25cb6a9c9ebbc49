/*
 * Wraps MessageBox.Show in three OK-only dialogs that differ only in their icon. Each call blocks
 * until the user closes the box.
 */
using System.Windows.Forms;

namespace TerminalManager.Helpers
{
    public static class MessageDialogHelper
    {
        public static void ShowErrorDialog(string caption, string text)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInformationDialog(string caption, string text)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Uses the warning icon.
        /// </summary>
        public static void ShowInvalidDialog(string caption, string text)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
