using System.Windows.Forms;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// Opens one screen above another.
	/// </summary>
	public class Dialogs
	{
		private Dialogs()
		{
		}

		/// <summary>
		/// The caller blanks its own title first, so that the hardware buttons, which Hotkeys.Grab
		/// finds by window title, go to the dialog. When the dialog closes, the owner takes the
		/// title back and grabs the buttons again. The closed dialog is disposed, with its icons.
		/// </summary>
		public static DialogResult ShowDialog(Form dialog, Form owner)
		{
			DialogResult result = dialog.ShowDialog();
			owner.Text = dialog.Text;
			dialog.Dispose();
			Hotkeys.Grab(owner.Text);
			return result;
		}
	}
}
