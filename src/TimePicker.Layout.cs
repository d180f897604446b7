using System.Drawing;

namespace Pocket_Logbook
{
	public partial class TimePicker
	{
		/// <summary>
		/// Made again only when the size changes: the bitmap, and the two buttons at the right edge,
		/// up from line2 to line1 and down from line1 to the edge, each with its triangle.
		/// </summary>
		private void CreateMemoryBitmap()
		{
			if (bmp != null && bmp.Width == Width && bmp.Height == Height)
				return;

			bmp = new Bitmap(Width, Height);
			line1 = Width - 1 - SCROLL_WIDTH;
			line2 = line1 - SCROLL_WIDTH;

			int middle = Height / 2;
			up = new Point[] { new Point(line2 + 3, middle + 2), new Point(line2 + 10, middle + 2), new Point(line2 + 6, middle - 2) };
			down = new Point[] { new Point(line1 + 3, middle - 1), new Point(line1 + 10, middle - 1), new Point(line1 + 6, middle + 3) };
		}
	}
}
