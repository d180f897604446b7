/*
 * Draws a time field with up and down buttons, and steps the stored hour and minute by the
 * increment on each click. Mouse-down flags the held button from the click X against line1 and
 * line2, and mouse-up then calls Inc or Dec. OnPaint renders everything into bmp and copies it to
 * the screen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Pocket_Logbook
{
	public partial class TimePicker : System.Windows.Forms.Control
	{
		private const int SCROLL_WIDTH = 13;

		private int 				hour;
		private int					minute;
		private int					increment = 15; // in minutes

		private SolidBrush			blackBrush = new SolidBrush(Color.Black);
		private SolidBrush			whiteBrush = new SolidBrush(Color.White);
		private Pen					borderPen = new Pen(Color.Black);
		private Rectangle			borderRect = new Rectangle();
		private Rectangle			rect = new Rectangle();
		private Bitmap				bmp;
		private Point[] 			up;
		private Point[] 			down;
		private int					line1;
		private int					line2;
		private	bool				upPushed;
		private	bool				downPushed;

		public TimePicker()
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			CreateMemoryBitmap();
	
			Graphics g = Graphics.FromImage(bmp);
			g.Clear(BackColor);

			// border
			borderRect.Width = this.ClientRectangle.Width - 1;
			borderRect.Height = this.ClientRectangle.Height - 1;
			g.DrawRectangle(borderPen, borderRect);

			// down button
			rect.X = line1;
			rect.Y = 1;
			rect.Width = SCROLL_WIDTH;
			rect.Height = Height - 2;
			g.FillRectangle(downPushed ? blackBrush : whiteBrush, rect);
			g.DrawLine(borderPen, line1, 0, line1, Height);
			g.FillPolygon(downPushed ? whiteBrush : blackBrush, down);

			//up button
			rect.X = line2;
			g.FillRectangle(upPushed ? blackBrush : whiteBrush, rect);
			g.DrawLine(borderPen, line2, 0, line2, Height);
			g.FillPolygon(upPushed ? whiteBrush : blackBrush, up);

			//text
			rect.X = 4;
			rect.Y = 3;
			rect.Width = Width - 26;
			g.DrawString(Text, Font, blackBrush, rect);

			e.Graphics.DrawImage(bmp, 0, 0);
			g.Dispose();
		}

		/// <summary>
		/// Left empty so the screen isn't cleared before OnPaint copies the whole bitmap over it.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// X in [line2, line1) presses up, and X at or past line1 presses down.
			upPushed = (e.X >= line2 && e.X < line1);
			downPushed = (e.X >= line1);
			this.Invalidate();
			this.Update();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (upPushed) {
				Inc();
			}
			upPushed = false;

			if (downPushed) {
				Dec();
			}
			downPushed = false;

			this.Invalidate();
		}

		private void Inc()
		{
			minute += increment;
			// Overflow resets minute to 0 instead of carrying the remainder, so 23:45 plus 15
			// gives 00:00.
			if (minute >= 60) {
				hour++;
				if (hour > 23) {
					hour = 0;
				}
				minute = 0;
			}
		}

		private void Dec()
		{
			minute -= increment;
			// Underflow borrows an hour, so 00:00 minus 15 gives minute 45 and hour 23.
			if (minute < 0) {
				minute += 60;
				hour--;
				if (hour < 0) {
					hour = 23;
				}
			}
		}

		public override string Text
		{
			get {
				// The value stored by the setter is never read here, and hour must be 0–23 or the
				// DateTime constructor throws.
				DateTime d = DateTime.Now;
				return (new DateTime(d.Year, d.Month, d.Day, hour, minute, 0)).ToShortTimeString();
			}
			set {
				base.Text = value;
			}
		}

		public int Hour
		{
			get { return hour; }
			set {
				hour = value;
				this.Invalidate();
			}
		}

		public int Minute
		{
			get { return minute; }
			set {
				// Rounds to the nearest multiple of increment, ties to even: with 15, 52 gives 45
				// and 53 gives 60, which rolls over to 0 and advances hour.
				minute = (int) System.Math.Round((float) value / increment) * increment;
				if (minute >= 60) {
					minute = 0;
					hour++;
					if (hour > 23) {
						hour = 0;
					}
				}
				this.Invalidate();
			}
		}

		public int Increment
		{
			get { return increment; }
			set { increment = value; }
		}
	}

	public enum DateTimePickerFormat {
		Long,
		Short
	}
}
