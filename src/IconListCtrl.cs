/*
 * Draws a scrollable, owner-painted list of entries, each showing an icon, a bold title and a
 * description over three text lines. Every paint redraws the visible rows into an off-screen
 * bitmap sized to the control, then copies the clipped area to the screen. Row height and the
 * number of visible rows are measured from the font on each paint. The scroll bar range is only
 * recomputed when m_scrollDirty is set. m_scrollValue is the index of the top row: the scroll bar,
 * the SelectedItem setter and ResetScrollPos change it, then request a repaint.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pocket_Logbook
{
	public class IconListCtrl: Control
	{
		private class Const
		{
			public const string FontName = "Tahoma";
			public const float FontSize = 8.25f;
			public const int IconSize = 32;
			public const int ColIcon = 6;
			public const int ColText = 50;
			/// <summary>
			/// Used both to place the scroll bar at the right edge and to narrow the drawn rows so
			/// they end where the scroll bar begins.
			/// </summary>
			public const int ScrollBarWidth = 14;

			public static Color TitleColor = Color.DarkBlue;
			public static Color ForeColor = SystemColors.WindowText;
			public static Color SelForeColor = SystemColors.HighlightText;
			public static Color BackColor = SystemColors.Window;
			public static Color OpenBackColor = Color.White;
			public static Color CheckedInBackColor = Color.Gainsboro;
			public static Color SelBackColor = SystemColors.Highlight;
			public static Color SepLine = Color.DarkGray;
		}

		private ArrayList entries = new ArrayList();
		private int m_visibleCount;
		private int m_itemHeight;
		private int m_textHeight;
		private VScrollBar m_scrollBar;
		private int m_scrollValue;
		/// <summary>
		/// Set while RecalcScrollBar assigns the bar's value, so the ValueChanged that assignment
		/// raises is ignored; cleared at the end of OnPaint.
		/// </summary>
		private bool m_forcedScroll;
		/// <summary>
		/// Index into entries of the highlighted row, or -1 for none.
		/// </summary>
		private int m_selItem = -1;
		private Rectangle m_borderRect = new Rectangle();
		private RectangleF m_rect = new RectangleF();
        /// <summary>
        /// When true, the next paint recomputes the scroll bar range and position; it starts true
        /// so the first paint does this.
        /// </summary>
        private bool m_scrollDirty = true;
		private Bitmap m_bmp;
		private Graphics m_graphics;
		private Font m_fontText;
		private Font m_fontDescr;

		private Pen m_penSep;
		private Pen m_borderPen;
		private SolidBrush m_brushText;
		private SolidBrush m_brushTitle;
		private SolidBrush m_brushSelText;
		private SolidBrush m_brushBack;
		private SolidBrush m_brushSelBack;

		public IconListCtrl()
		{
			BackColor = Const.BackColor;
			ForeColor = Const.ForeColor;
			CreateGdiObjects();

			m_scrollBar = new VScrollBar();
			m_scrollBar.ValueChanged += new EventHandler(scrollBar_ValueChanged);
			Controls.Add(m_scrollBar);
		}

		/// <summary>
		/// Only appends. The scroll bar range follows the new count on the next paint after
		/// something sets m_scrollDirty, such as ResetScrollPos, a size change or a
		/// selection-driven scroll.
		/// </summary>
		public void Add(IconListEntry entry)
		{
			entries.Add(entry);
		}

        public void ResetScrollPos()
        {
            m_scrollValue = 0;
            m_selItem = -1;
            m_scrollDirty = true;
            Invalidate();
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			CreateMemoryBitmap();
			RecalcItems(e.Graphics);
			DrawItems(m_graphics);

			// The bitmap holds the drawn list, so only the invalidated part needs copying.
			e.Graphics.DrawImage(m_bmp, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
			m_forcedScroll = false;
		}

		/// <summary>
		/// Left empty because DrawItems clears the bitmap itself and the copy in OnPaint covers the
		/// whole clip area.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// The arrow keys move the selection, as on the handheld, instead of the focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData >= Keys.Left && keyData <= Keys.Down) || base.IsInputKey(keyData);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// A press outside every row gives -1 and so clears the selection. Update repaints at
			// once rather than waiting for the next paint cycle.
			m_selItem = HitTest(e.X, e.Y);
			Invalidate();
			Update();
		}

		private void scrollBar_ValueChanged(object sender, EventArgs e)
		{
			if(m_forcedScroll)
				return;
			m_scrollValue = m_scrollBar.Value;
			Invalidate();
		}

		private void RecalcItems(Graphics g)
		{
			// Example: a text height of 13 gives rows of 44 pixels, and a 200 pixel control gives
			// Ceiling(4.55) = 5 visible rows, the last one only partly shown.
			m_textHeight = g.MeasureString("W", m_fontDescr).ToSize().Height;
			m_itemHeight = m_textHeight * 3 + 5;
			m_visibleCount = (int)Math.Ceiling((float)Height/m_itemHeight);

			if(m_scrollDirty)
				RecalcScrollBar();
		}

		private void RecalcScrollBar()
		{
			m_scrollBar.Maximum = entries.Count - 1;
			// A page step is one row less than the visible count, but never below 1.
			m_scrollBar.LargeChange = Math.Max(m_visibleCount - 1, 1);
			m_scrollBar.Enabled = m_visibleCount < entries.Count;
			m_forcedScroll = true;
			m_scrollBar.Value = m_scrollValue;			// check range

			if(!m_scrollBar.Enabled && Controls.Contains(m_scrollBar))
				Controls.Remove(m_scrollBar);					// PocketPC: force hide scrollbar
			else if(m_scrollBar.Enabled && !Controls.Contains(m_scrollBar))
				Controls.Add(m_scrollBar);
            m_scrollDirty = false;
		}

		private void DrawItems(Graphics g)
		{
			g.Clear(BackColor);

			// With no scroll bar the border ends one pixel in from the right edge, so its right
			// line stays inside the control.
			int sbWidth = m_scrollBar.Enabled ? Const.ScrollBarWidth:1;

			// Border
			m_borderRect.X = 0;
			m_borderRect.Y = 0;
			m_borderRect.Width = Width-sbWidth;
			m_borderRect.Height = Height-1;

			int y = 0;
			int idx = 0;
			// One row past m_visibleCount is drawn so that a partly shown row at the bottom is
			// filled in.
			for(int i = 0; i < m_visibleCount+1; i++)
			{
				idx = i + m_scrollValue;
				if(idx >= entries.Count)
					break;
				IconListEntry e = (IconListEntry)entries[idx];

				// item
				bool selected = m_selItem == idx;
				if(selected)
					g.FillRectangle(m_brushSelBack, 0, y, m_borderRect.Width, m_itemHeight);
				else
					g.FillRectangle(m_brushBack, 0, y, m_borderRect.Width, m_itemHeight);

				m_rect.Y = y+2;
				m_rect.X = Const.ColText;
				m_rect.Width = m_borderRect.Width - Const.ColText - 1;
				// The description rectangle keeps the full row height, so its text can wrap onto
				// the row's third line.
				m_rect.Height = m_itemHeight;
				g.DrawString(e.Text, m_fontText, selected ? m_brushSelText : m_brushTitle, m_rect);

				m_rect.Y = y+m_textHeight+2;
				g.DrawString(e.Description, m_fontDescr, selected ? m_brushSelText : m_brushText, m_rect);
				g.DrawIcon(e.Icon, Const.ColIcon + e.IconOffsetX, y+4 + e.IconOffsetY);

				y += m_itemHeight;
				// Separators sit on the last pixel of each row and are skipped once a row reaches
				// the bottom edge.
				if(y < Height)
					g.DrawLine(m_penSep, 0, y-1, m_borderRect.Width, y-1);
			}
			g.DrawRectangle(m_borderPen, m_borderRect);
		}

	    private int HitTest(int x, int y)
		{
            int yoffset = 0;
            int idx = 0;

            // Only m_visibleCount rows are tested, starting at the top row. The bounds are
            // exclusive, so a y equal to a row's top edge matches no row and gives -1.
            for (int i = 0; i < m_visibleCount; i++)
            {
                idx = i + m_scrollValue;
                if (idx >= entries.Count)
                    return -1;
                if (y > yoffset && y < yoffset + m_itemHeight)
                    return idx;
                yoffset += m_itemHeight;
            }
            return -1;
		}

		private void CreateGdiObjects()
		{
			m_fontText = new Font(Const.FontName, Const.FontSize, FontStyle.Bold);
			m_fontDescr = new Font(Const.FontName, Const.FontSize, FontStyle.Regular);

			m_brushText = new SolidBrush(Const.ForeColor);
			m_brushTitle = new SolidBrush(Const.TitleColor);
			m_brushSelText = new SolidBrush(Const.SelForeColor);
			m_brushBack = new SolidBrush(Const.OpenBackColor);
			m_brushSelBack = new SolidBrush(Const.SelBackColor);
			
			m_penSep = new Pen(Const.SepLine);
			m_borderPen = new Pen(Color.Black);
		}

		private void CreateMemoryBitmap()
		{
			if(m_bmp == null || m_bmp.Width != Width || m_bmp.Height != Height)
			{
				if(m_bmp != null)
				{
					m_graphics.Dispose();
					m_bmp.Dispose();
				}
				m_bmp = new Bitmap(Width, Height);
				m_graphics = Graphics.FromImage(m_bmp);
				// The scroll bar is only moved and resized when the control size changes, which is
				// also when the bitmap is rebuilt; its range then follows the new row count.
				m_scrollDirty = true;
				m_scrollBar.Left = Width - Const.ScrollBarWidth;
				m_scrollBar.Top = 0;
				m_scrollBar.Width = Const.ScrollBarWidth;
				m_scrollBar.Height = Height;
			}
		}

		public int SelectedItem
		{
			get {	return m_selItem; }
			set
			{
				// Out-of-range values and the current selection are ignored, so -1 cannot be set
				// here; ResetScrollPos clears the selection instead.
				if(value >= 0 && value < entries.Count && value != m_selItem)
				{
					m_selItem = value;

					// Before the first paint m_visibleCount is 0, so only the index is stored and
					// neither scrolling nor a repaint happens.
					if(!Visible || m_visibleCount == 0)
						return;

					// Scrolling moves in whole pages. Example: with 5 visible rows and top row 0,
					// selecting 12 steps the top row through 0, 5 and 10 and stops at 10. Going
					// back up from 10 to select 3 steps through 10, 5 and 0.
					if(m_selItem >= m_scrollValue + m_visibleCount)
					{
						while(m_scrollValue + m_visibleCount <= m_selItem)
							m_scrollValue += m_visibleCount;
						m_scrollValue = Math.Min(m_scrollValue, entries.Count-1);
                        m_scrollDirty = true;
					}
					else if(m_selItem < m_scrollValue)
					{
						while(m_scrollValue > m_selItem)
							m_scrollValue -= m_visibleCount;
						m_scrollValue = Math.Max(0, m_scrollValue);
						m_scrollDirty = true;
					}
					Invalidate();
				}
			}
		}

	}
}
