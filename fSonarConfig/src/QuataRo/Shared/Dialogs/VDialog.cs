/*
 * Shows a standard message box with the given text, caption, buttons and icon, and returns the
 * button the user clicked.
 */
using System.Windows.Forms;

namespace QuataRo.Shared.Dialogs
{
	/// <summary>
	/// Message dialog.
	/// </summary>
	public static class VDialog
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}
	}
}
