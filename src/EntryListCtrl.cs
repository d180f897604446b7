/*
 * Draws the database's trips as a scrolling list with two lines per row and the newest trip at the
 * top, and keeps a selection that the owning form reads back as a Record. Every paint recomputes
 * the row sizes and rebuilds the scroll bar only when m_scrollDirty is set. It then draws the rows
 * into an off-screen bitmap and copies that to the screen. Positions are display indexes where 0
 * is the last record, so each lookup maps index i to Records[Length - 1 - i]. A context menu
 * deletes the row under the press after a confirmation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	public class EntryListCtrl : Pocket_Logbook.Util.BaseControl
	{
		#region Construction

		public EntryListCtrl(Database db)
		{
			this.BackColor = Const.BackColor;
			this.ForeColor = Const.ForeColor;

			// create GDI objects
			this.CreateGdiObjects();

			this.m_database = db;
			
			this.m_scrollBar = new VScrollBar();
			this.m_scrollBar.ValueChanged += new EventHandler(scrollBar_ValueChanged);
			Controls.Add(this.m_scrollBar);

			ContextMenu cm = new ContextMenu();
			MenuItem del = new MenuItem();
			del.Text = Global.IsGerman ? "Löschen..." : "Delete...";
			del.Click += new EventHandler(del_Click);
			cm.Popup += new EventHandler(cm_Popup);
			cm.MenuItems.Add(del);
			ContextMenu = cm;
		}

		private void ResetScrollPos()
		{
			m_scrollValue = 0;
			m_selItem = -1;
			m_scrollDirty = true;
			Invalidate();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The order matters. The bitmap check may mark the scroll bar dirty, RecalcItems needs
		/// fresh row heights before it rebuilds the bar, and only then are the rows drawn. Only the
		/// clip rectangle is copied from the bitmap.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			this.CreateMemoryBitmap();
			this.RecalcItems(e.Graphics);
			this.DrawItems(m_graphics);

			e.Graphics.DrawImage(this.m_bmp, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);

			// This is cleared only after painting, so the scroll bar value set in RecalcScrollBar
			// does not feed back through scrollBar_ValueChanged.
			m_forcedScroll = false;
		}

		/// <summary>
		/// Left empty so no background is erased before the bitmap copy, which fills every clipped
		/// pixel.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			
			// IgnoreClick is inherited from BaseControl; while it is set, a press still repaints
			// but keeps the current selection.
			if (!IgnoreClick)
				m_selItem = this.HitTest(e.X, e.Y);

			Invalidate();
			Update();
		}
		
		protected override void OnBeforeContextPopup(ContextPopupEventArgs e)
		{
			base.OnBeforeContextPopup(e);
			// The row under the press becomes the selection, so Delete acts on it; a press below
			// the rows gives -1, and del_Click then does nothing.
			m_selItem = this.HitTest(e.X, e.Y);
		}

		private void scrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (m_forcedScroll)
				return;

			m_scrollValue = m_scrollBar.Value;
			Invalidate();
		}

		#endregion

		#region Drawing & Helpers

		private void RecalcItems(Graphics g)
		{
			// The row sizes are measured on every paint. With a text height of 13, a row is 13 * 2
			// + 5 = 31 pixels, and a 200-pixel control shows floor(200 / 31) = 6 whole rows.
			m_textHeight = g.MeasureString("W", m_fontDescr).ToSize().Height;
			m_itemHeight = m_textHeight * 2 + 5;
			m_visibleCount = (int) Math.Floor((double) this.Height / m_itemHeight);

			if (this.m_scrollDirty)
				this.RecalcScrollBar();
		}

		private void RecalcScrollBar()
		{
			// Never below 0: an empty list would otherwise push the position to -1.
			m_scrollBar.Maximum = Math.Max(m_database.Records.Length - 1, 0);
			// With 6 visible rows, a page step is 5, which keeps one row of overlap; Max keeps it
			// at least 1 when one row or none fits.
			m_scrollBar.LargeChange = Math.Max(m_visibleCount - 1, 1);
			// The bar is needed only when there are more trips than whole rows, for example 7
			// trips in 6 rows.
			m_scrollBar.Enabled = (m_visibleCount < m_database.Records.Length);
			// Once every trip fits, the list starts at the newest trip again.
			if (!m_scrollBar.Enabled)
				m_scrollValue = 0;
			
			m_forcedScroll = true;
			m_scrollBar.Value = m_scrollValue;

			// A disabled bar is taken out of Controls so the rows use the full width, and
			// DrawItems then leaves only a 1-pixel margin for the border.
			if (!m_scrollBar.Enabled && Controls.Contains(m_scrollBar))
				Controls.Remove(m_scrollBar);
			else if (m_scrollBar.Enabled && !Controls.Contains(m_scrollBar))
				Controls.Add(m_scrollBar);
			
			m_scrollDirty = false;
		}

		private void DrawItems(Graphics g)
		{
			g.Clear(this.BackColor);

			int scrollBarWidth = m_scrollBar.Enabled ? Const.ScrollBarWidth : 1;
			
			m_borderRect.X = 0;
			m_borderRect.Y = 0;
			m_borderRect.Width = this.Width - scrollBarWidth;
			m_borderRect.Height = this.Height - 1;

			int rtop = 0;
			int index = 0;

			// One row past m_visibleCount is drawn so that a partly visible row fills the bottom;
			// HitTest does not count that extra row.
			for (int i = 0; i < (m_visibleCount + 1); i++)
			{
				index = i + m_scrollValue;
				
				if (index >= m_database.Records.Length)
					break;
				
				// Display index 0 is the last record: with 10 records, index 0 reads Records[9]
				// and index 9 reads Records[0].
				Record record = m_database.Records[m_database.Records.Length - 1 - index];
				bool isSel = (m_selItem == index);
				
				if (isSel)
					g.FillRectangle(m_brushSelBack, 0, rtop, m_borderRect.Width, m_itemHeight);
				else
					g.FillRectangle(m_brushBack, 0, rtop, m_borderRect.Width, m_itemHeight);

				m_rect.Y = rtop + 1;
				m_rect.X = Const.Col1;
				m_rect.Width = m_borderRect.Width - Const.Col1 - 1;
				m_rect.Height = m_itemHeight;
				
				TimeSpan difference = record.DateEnd.Subtract(record.DateStart);
				string duration = null;
				// A trip from 08:00 to 10:05 the next day shows as 1d 2:05h, and a same-day trip
				// of 2 hours 5 minutes shows as 2:05h.
				if (difference.Days > 0)
					duration = String.Format("{0}d {1}:{2:00}h", difference.Days, difference.Hours, difference.Minutes);
				else
					duration = String.Format("{0}:{1:00}h", difference.Hours, difference.Minutes);

				m_strBuilder.Remove(0, m_strBuilder.Length);
				if (Global.IsGerman) 
				{
					m_strBuilder.Append(record.DateStart.ToShortDateString());
					m_strBuilder.Append(": ");
					m_strBuilder.Append(record.KmEnd - record.KmStart);
					m_strBuilder.Append(" km (");
					m_strBuilder.Append(duration);
					m_strBuilder.Append(")");
				}
				else 
				{
					m_strBuilder.Append(record.DateStart.ToShortDateString());
					m_strBuilder.Append(": ");
					m_strBuilder.Append(record.KmEnd - record.KmStart);
					m_strBuilder.Append(" miles (");
					m_strBuilder.Append(duration);
					m_strBuilder.Append(")");
				}
		
				g.DrawString(m_strBuilder.ToString(), m_fontText, (isSel) ? m_brushSelText : m_brushTitle, m_rect);
				
				Location origin = m_database.GetLocation(record.OriginId);
				Location destination = m_database.GetLocation(record.DestinationId);

				m_rect.Y = rtop + m_textHeight + 1;

				// A missing location shows as ?, and Ellipsis cuts each name to at most 15
				// characters.
				g.DrawString(((origin != null) ? Ellipsis(origin.Name, 15) : "?") + " - " + ((destination != null) ? Ellipsis(destination.Name, 15) : "?"),
							  m_fontDescr, (isSel) ? m_brushSelText : m_brushText, m_rect);
				
				rtop += m_itemHeight;

				if (rtop < this.Height)
					g.DrawLine(m_penSep, 0, rtop - 1, m_borderRect.Width, rtop - 1);
			}

			g.DrawRectangle(m_borderPen, m_borderRect);
		}

		private string Ellipsis(string str, int len)
		{
			// A 21-character name keeps its first 12 characters plus "...", 15 in total; a name of
			// exactly len characters comes back unchanged. len must be at least 3 or Substring
			// throws.
			if (str.Length <= len)
				return str;
			
			return str.Substring(0, len - 3) + "...";
		}

		private int HitTest(int x, int y)
		{
			int top = 0;
			int index = 0;

			for (int i = 0; i < m_visibleCount; i++)
			{
				index = i + m_scrollValue;
				
				if (index >= m_database.Records.Length)
					return -1;

				// Both bounds are strict, so a press exactly on a row's top or bottom pixel
				// selects nothing. With 31-pixel rows, y = 40 lands in row 1 and returns
				// m_scrollValue + 1.
				if (y > top && y < (top + m_itemHeight))
					return index;

				top += m_itemHeight;
				
				if (top > this.Height)
					return -1;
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
			m_brushBack = new SolidBrush(Const.BackColor);
			m_brushSelBack = new SolidBrush(Const.SelBackColor);
			
			m_penSep = new Pen(Const.SepLine);
			m_borderPen = new Pen(Color.Black);
		}

		private void CreateMemoryBitmap()
		{
			// The bitmap and the scroll bar position are only rebuilt when the control size
			// changes, and the scroll bar range then follows the new row count.
			if (m_bmp == null || m_bmp.Width != Width || m_bmp.Height != Height)
			{
				if (m_bmp != null)
				{
					m_graphics.Dispose();
					m_bmp.Dispose();
				}
				m_scrollDirty = true;
				m_bmp = new Bitmap(Width, Height);
				m_graphics = Graphics.FromImage(m_bmp);
				
				m_scrollBar.Left = Width - Const.ScrollBarWidth;
				m_scrollBar.Top = 0;
				m_scrollBar.Width = Const.ScrollBarWidth;
				m_scrollBar.Height = Height;
			}
		}		

		#endregion

		#region Public Properties

		public int SelectedItem
		{
			get { return m_selItem; }
			set
			{
				// Values outside 0 to Length - 1, or equal to the current selection, are ignored,
				// so callers can step by one without checking the range.
				if (value >= 0 && value < m_database.Records.Length && value != m_selItem)
				{
					m_selItem = value;

					// Scrolling is adjusted only once a paint has measured m_visibleCount; before
					// that, only the index is stored.
					if (Visible && m_visibleCount != 0)
					{

						if (m_selItem >= (m_scrollValue + m_visibleCount))
						{
							// Scrolls down by whole pages: with 6 visible rows at position 0,
							// selecting 8 moves the top to 6, so rows 6 to 11 show.
							while ((m_scrollValue + m_visibleCount) <= m_selItem)
								m_scrollValue += m_visibleCount;

							m_scrollValue = Math.Min(m_scrollValue, m_database.Records.Length - 1);					
							m_scrollDirty = true;					
						}
						else if (m_selItem < m_scrollValue)
						{
							// Scrolls up by whole pages and clamps at 0: from 10 with 6 visible
							// rows, selecting 1 steps to 4, then -2, then 0.
							while (m_scrollValue > m_selItem)
								m_scrollValue -= m_visibleCount;

							m_scrollValue = Math.Max(0, m_scrollValue);					
							m_scrollDirty = true;
						}
						
						Invalidate();
					}
				}
			}
		}

		public Record SelectedRecord
		{
			get
			{
				if (m_database.Records == null || m_database.Records.Length == 0)
					return null;

				if (m_selItem < 0 || m_selItem >= m_database.Records.Length)
					return null;

				// Converts the display index back to the array position, newest record first.
				return m_database.Records[m_database.Records.Length - 1 - m_selItem];
			}
		}

		private static Location NEW_LOCATION = new Location(-1, "Neuer Eintrag...");
		
		#endregion
		
		private void cm_Popup(object sender, EventArgs e)
		{
			// Repaints at once so the row chosen in OnBeforeContextPopup is highlighted while the
			// menu is open.
			Invalidate();
			Update();
		}

		private void del_Click(object sender, EventArgs e)
		{
			if (SelectedRecord == null)
				return;

			TimeSpan difference = SelectedRecord.DateEnd.Subtract(SelectedRecord.DateStart);
			// TotalHours keeps a multi-day trip in one figure, so 1 day 2 hours 5 minutes reads
			// 26:05 here rather than the list's 1d 2:05h.
			string duration = String.Format("{0}:{1:00}", (int) difference.TotalHours, difference.Minutes);

			StringBuilder sb = new StringBuilder();
			if (Global.IsGerman) 
			{
				sb.Append(SelectedRecord.DateStart.ToShortDateString());
				sb.Append(": ");
				sb.Append(SelectedRecord.KmEnd - SelectedRecord.KmStart);
				sb.Append(" km (");
				sb.Append(duration);
				sb.Append(")");
			}
			else 
			{
				sb.Append(SelectedRecord.DateStart.ToShortDateString());
				sb.Append(": ");
				sb.Append(SelectedRecord.KmEnd - SelectedRecord.KmStart);
				sb.Append(" miles (");
				sb.Append(duration);
				sb.Append(")");
			}

			string title = Global.IsGerman ? "Eintrag löschen?" : "Delete trip?";

			if (MessageBox.Show(sb.ToString(), title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) 
					== DialogResult.OK)
			{
				// Keeps the same display position after deletion, or moves to the new last trip
				// when the last one went. If no trip remains, -1 is ignored by the setter and
				// SelectedRecord returns null because the old index is out of range. The scroll bar
				// range follows the shorter list even when the setter leaves the index as it is.
				int selIndex = SelectedItem;
				m_database.DeleteRecord(SelectedRecord);
				SelectedItem = Math.Min(selIndex, m_database.Records.Length - 1);
				m_scrollDirty = true;
				Invalidate();
			}
		}

		#region Const

		/// <summary>
		/// Layout and colour settings for the list; the colours come from system colours except the
		/// title and separator colours.
		/// </summary>
		private class Const
		{
			public const string FontName = "Tahoma";
			public const float FontSize = 8.25f;

			public static System.Drawing.Color TitleColor = System.Drawing.Color.DarkBlue;
			public static System.Drawing.Color ForeColor = System.Drawing.SystemColors.WindowText;
			public static System.Drawing.Color SelForeColor = System.Drawing.SystemColors.HighlightText;
			public static System.Drawing.Color BackColor = System.Drawing.SystemColors.Window; 
			public static System.Drawing.Color SelBackColor = System.Drawing.SystemColors.Highlight;
			public static System.Drawing.Color SepLine = System.Drawing.Color.DarkGray;

			public const int Col1 = 4;
			public const int Col2 = 60;
			public const int ScrollBarWidth = 14;
		}

		#endregion

		#region Member Fields

		private int m_visibleCount = 0;
		private int m_itemHeight = 0;
		private int m_textHeight = 0;
		
		private VScrollBar m_scrollBar;
		/// <summary>
		/// Display index of the top row; 0 shows the newest trip first.
		/// </summary>
		private int m_scrollValue = 0;		
		/// <summary>
		/// Display index of the selected row, or -1 for none.
		/// </summary>
		private int m_selItem = -1;

		/// <summary>
		/// Set when the scroll bar range or position must be rebuilt on the next paint.
		/// </summary>
		private bool m_scrollDirty = true;
		/// <summary>
		/// True from a Value change made in RecalcScrollBar until the end of that paint, so
		/// scrollBar_ValueChanged ignores it.
		/// </summary>
		private bool m_forcedScroll = false;
		private Rectangle m_borderRect = new Rectangle();
		private RectangleF m_rect = new RectangleF();
		private StringBuilder m_strBuilder = new StringBuilder();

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

		Database m_database;
		
		#endregion
	}
}
