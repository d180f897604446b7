/*
 * Control that paints an icon or bitmap with bold dark blue text beside it. The icon or bitmap
 * sits at the left edge or the right edge depending on imageIsLeft. Each constructor sets only one
 * of the icon and the bitmap, and painting prefers the icon.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pocket_Logbook
{
	public class IconLabel : Control
	{
		#region Variables

		private string text;

		private Icon icon;
		private Image image;
		private bool imageIsLeft;

		#endregion

		#region Construction
		public IconLabel(string text, Icon icon, bool imageIsLeft)
		{
			Font = new Font("Tahoma", 9, FontStyle.Bold);

			this.text = text;

			this.icon = icon;
			this.imageIsLeft = imageIsLeft;
		}

		public IconLabel(string text, Image image, bool imageIsLeft)
		{
			Font = new Font("Tahoma", 9, FontStyle.Bold);

			this.text = text;

			this.image = image;
			this.imageIsLeft = imageIsLeft;
		}
		#endregion
		#region OnPaint
		private SolidBrush brush = new SolidBrush(Color.DarkBlue);

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// On the left side, the picture is drawn at the origin and the text starts 2 pixels
			// past its width.
			if(this.imageIsLeft)
			{
				int x;

				if(this.icon != null)
				{
					g.DrawIcon(this.icon, 0, 0);
					x = this.icon.Width;
				}
				else
				{
					g.DrawImage(this.image, 0, 0);
					x = this.image.Width;
				}

				// Text
				g.DrawString(this.text, Font, this.brush, x + 2, 0);
			}
			else
			{
				SizeF textDim = g.MeasureString(this.text, Font);

				int x;
				if(this.icon != null)
				{
					// For width 100, a 16-pixel icon and 40-pixel text, the icon is drawn at 84
					// and the text at 100-40-16-2 = 42, ending 2 pixels before the icon.
					g.DrawIcon(this.icon, base.Width - this.icon.Width, 0);
					x = this.icon.Width;
				}
				else
				{
					g.DrawImage(this.image, base.Width - this.image.Width, 0);
					x = this.image.Width;
				}

				// Text
				g.DrawString(this.text, Font, this.brush, base.Width - textDim.Width - x - 2, 0);
			}
		}
		#endregion
	}
}
