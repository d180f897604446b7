using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// Base of the owner-drawn lists. A right click, the handheld's tap-and-hold, calls
	/// OnBeforeContextPopup with its point before the ContextMenu shows, and the menu shows only
	/// if Cancel stays false. IgnoreClick marks the mouse-down of that gesture, and its click is
	/// not passed on.
	/// </summary>
	public class BaseControl : Control
	{
		private ContextMenu contextMenu;
		private bool ignoreClick;

		public event ContextPopupEventHandler BeforeContextPopup;

		/// <summary>
		/// The menu is kept here rather than in Control, which would show it without asking.
		/// </summary>
		public override ContextMenu ContextMenu
		{
			get { return contextMenu; }
			set { contextMenu = value; }
		}

		protected bool IgnoreClick
		{
			get { return ignoreClick; }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			ignoreClick = (e.Button == MouseButtons.Right);
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!ignoreClick)
				return;

			ContextPopupEventArgs args = new ContextPopupEventArgs(e.X, e.Y);
			OnBeforeContextPopup(args);
			if (!args.Cancel && contextMenu != null)
				contextMenu.Show(this, new Point(e.X, e.Y));
		}

		protected override void OnClick(EventArgs e)
		{
			if (!ignoreClick)
				base.OnClick(e);
		}

		/// <summary>
		/// The arrow keys move the list's selection, as on the handheld, instead of the focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
		}

		protected virtual void OnBeforeContextPopup(ContextPopupEventArgs e)
		{
			if (BeforeContextPopup != null)
				BeforeContextPopup(this, e);
		}
	}
}
