/*
 * Holds what one row of IconListCtrl draws: an icon, a bold title, a description and a pixel
 * offset that shifts the icon from its usual position.
 */
using System.Drawing;

namespace Pocket_Logbook
{
	public class IconListEntry
	{
		private Icon icon;
		private string text;
		private string descr;
		private int iconOffX;
		private int iconOffY;

		public IconListEntry(Icon icon, string text, string descr)
		{
			this.icon = icon;
			this.text = text;
			this.descr = descr;
		}
		/// <summary>
		/// The offsets are added to the icon's drawing position; the three-argument constructor
		/// leaves both at 0.
		/// </summary>
		public IconListEntry(Icon icon, string text, string descr, int iconOffX, int iconOffY)
		{
			this.icon = icon;
			this.text = text;
			this.descr = descr;
			this.iconOffX = iconOffX;
			this.iconOffY = iconOffY;
		}

		public Icon Icon
		{
			get { return icon; }
			set { icon = value; }
		}
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		public string Description
		{
			get { return descr; }
			set { descr = value; }
		}
		public int IconOffsetX
		{
			get { return iconOffX; }
			set { iconOffX = value; }
		}
		public int IconOffsetY
		{
			get { return iconOffY; }
			set { iconOffY = value; }
		}
	}
}
