using System;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// Handler signature for context-menu popup events raised with ContextPopupEventArgs.
	/// </summary>
	public delegate void ContextPopupEventHandler(Object sender, ContextPopupEventArgs e);
}
