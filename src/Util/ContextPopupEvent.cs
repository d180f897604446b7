using System;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// Handler signature for context-menu popup events raised with ContextPopupEventArgs.
	/// </summary>
	public delegate void ContextPopupEventHandler(Object sender, ContextPopupEventArgs e);

	/// <summary>
	/// Where the context menu was asked for; setting Cancel keeps it from showing.
	/// </summary>
	public class ContextPopupEventArgs : EventArgs
	{
		public readonly int X;
		public readonly int Y;
		public bool Cancel;

		public ContextPopupEventArgs(int x, int y)
		{
			X = x;
			Y = y;
		}
	}
}
