/*
 * Shows the locations held by a Database as an owner-painted, scrollable list with a context menu
 * for deleting them. Row 0 is a fixed new-location entry and row n shows Locations[n-1], so there
 * are Locations.Length+1 rows; selection indices use this numbering throughout. Each paint
 * measures the rows, recomputes the scroll bar from the current database, draws the visible rows
 * into an off-screen bitmap and copies it to the screen. Rows are marked with the home icon or the
 * route icon depending on the settings and each location's flags. Deleting goes through an in-use
 * check and a confirmation before Database.DeleteLocation.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	public class LocationListCtrl: BaseControl
	{
		private class Const
		{
			public const string FontName = "Tahoma";
			public const float FontSize = 8.25f;
			public const int Col1 = 4;
			public const int Col2 = 112;
			public const int ScrollBarWidth = 14;

			public static Color TitleColor = Color.DarkBlue;
			public static Color ForeColor = SystemColors.WindowText;
			public static Color SelForeColor = SystemColors.HighlightText;
			public static Color BackColor = SystemColors.Window;
			public static Color SelBackColor = SystemColors.Highlight;
			public static Color SepLine = Color.DarkGray;
		}


		/// <summary>
		/// Static, so it is shared by every instance; its ID is -1.
		/// </summary>
		private static Location NEW_LOCATION = Global.IsGerman ? new Location(-1, "Neuer Eintrag...") : new Location(-1, "New Location...");

		private int m_visibleCount;
		private int m_itemHeight;
		private int m_textHeight;
		private VScrollBar m_scrollBar;
		private int m_scrollValue;
		private bool m_forcedScroll;
		/// <summary>
		/// Row index in the list's numbering: 0 is the new-location row, -1 means none.
		/// </summary>
		private int m_selItem = -1;
		private Rectangle m_borderRect = new Rectangle();
		private RectangleF m_rect = new RectangleF();
		private Bitmap m_bmp;
		private Graphics m_graphics;
		private Font m_fontText;
		private Font m_fontDescr;
		private Icon m_homeIcon;
		private Icon m_viaIcon;

		private Pen m_penSep;
		private Pen m_borderPen;
		private SolidBrush m_brushText;
		private SolidBrush m_brushTitle;
		private SolidBrush m_brushSelText;
		private SolidBrush m_brushBack;
		private SolidBrush m_brushSelBack;

		private Database m_database;

		public LocationListCtrl(Database db, Icon homeIcon, Icon viaIcon)
		{
			BackColor = Const.BackColor;
			ForeColor = Const.ForeColor;
			CreateGdiObjects();

			m_homeIcon = homeIcon;
			m_viaIcon = viaIcon;
			m_database = db;

			m_scrollBar = new VScrollBar();
			m_scrollBar.ValueChanged += new EventHandler(scrollBar_ValueChanged);
			Controls.Add(m_scrollBar);

            // The delete item acts on the row that OnBeforeContextPopup selects under the pointer.
            ContextMenu cm = new ContextMenu();
		    MenuItem miDelete = new MenuItem();
			miDelete.Text = Global.IsGerman ? "Löschen..." : "Delete...";
            cm.Popup += new EventHandler(cm_Popup);
            miDelete.Click += new EventHandler(del_Click);
            cm.MenuItems.Add(miDelete);
            ContextMenu = cm;
		}

		/// <summary>
		/// Clears the selection and scrolls back to the top row; the scroll bar picks up the new
		/// position on the next paint.
		/// </summary>
		private void ResetScrollPos()
		{
			m_scrollValue = 0;
			m_selItem = -1;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			CreateMemoryBitmap();
			RecalcItems(e.Graphics);
			DrawItems();

			e.Graphics.DrawImage(m_bmp, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
			m_forcedScroll = false;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// While the base class reports IgnoreClick the selection is kept, but the control is
			// still repainted.
			if(!IgnoreClick)
				m_selItem = HitTest(e.X, e.Y);
			Invalidate();
			Update();
		}

		protected override void OnBeforeContextPopup(ContextPopupEventArgs e)
		{
			base.OnBeforeContextPopup (e);
			// Selects the row under the pointer first, so the menu and del_Click act on that row.
			m_selItem = HitTest(e.X, e.Y);

			// The delete menu is not offered for the "new location" row, nor below the rows.
			if(m_selItem <= 0)
				e.Cancel = true;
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
			m_textHeight = g.MeasureString("W", m_fontDescr).ToSize().Height;
			m_itemHeight = m_textHeight+4;
			// Only whole rows count here. Example: a text height of 13 gives 17 pixel rows, and a
			// 200 pixel control gives Floor(11.76) = 11.
			m_visibleCount = (int)Math.Floor((float)Height/m_itemHeight);
			// Runs on every paint, so changes to the location count show up without further calls.
			RecalcScrollBar();
		}

		private void RecalcScrollBar()
		{
			// The maximum is Length-1 while there are Length+1 rows. With a position of 0 the last
			// row can still be reached. It is never below 0, which would push the position to -1.
			m_scrollBar.Maximum = Math.Max(m_database.Locations.Length-1, 0);
			m_scrollBar.LargeChange = Math.Max(m_visibleCount - 1, 1);
			m_scrollBar.Enabled = m_visibleCount < m_database.Locations.Length+1;
			// Set so the ValueChanged raised by assigning Value below is ignored; OnPaint clears
			// it.
			m_forcedScroll = true;
			// The list may have shrunk since the position was set.
			m_scrollValue = Math.Min(m_scrollValue, m_scrollBar.Maximum);
			m_scrollBar.Value = m_scrollValue;			// check range

			if(!m_scrollBar.Enabled && Controls.Contains(m_scrollBar))
				Controls.Remove(m_scrollBar);					// PocketPC: force hide scrollbar
			else if(m_scrollBar.Enabled && !Controls.Contains(m_scrollBar))
				Controls.Add(m_scrollBar);
		}

		private void DrawItems()
		{
			m_graphics.Clear(BackColor);

			int sbWidth = m_scrollBar.Enabled ? Const.ScrollBarWidth : 1;

			// Border
			m_borderRect.X = 0;
			m_borderRect.Y = 0;
			m_borderRect.Width = Width-sbWidth;
			m_borderRect.Height = Height-1;

			int y = 0;
			int idx = 0;
			int i = 0;
			// One extra row is drawn to fill the partly visible space at the bottom.
			for( ; i < m_visibleCount+1; i++)
			{
				idx = i + m_scrollValue;
				Location location = null;
				if(idx == 0)
				{
					location = NEW_LOCATION;
				}
				else
				{
					// An idx equal to Length is still valid, since row Length shows
					// Locations[Length-1].
					if(idx > m_database.Locations.Length)
						break;
					location = m_database.Locations[idx-1];
				}

				// item
				bool selected = m_selItem == idx;
				if(selected)
					m_graphics.FillRectangle(m_brushSelBack, 0, y, m_borderRect.Width, m_itemHeight);
				else
					m_graphics.FillRectangle(m_brushBack, 0, y, m_borderRect.Width, m_itemHeight);

				m_rect.Y = y+1;
				m_rect.X = Const.Col1;
				m_rect.Width = m_borderRect.Width - sbWidth - Const.Col1 - 1;
				m_rect.Height = m_itemHeight;
				m_graphics.DrawString(location.Name, m_fontText, selected ? m_brushSelText : idx==0 ? m_brushTitle : m_brushText, m_rect);

				// The >= 0 test keeps a DefaultLocation of -1 from matching the new-location row,
				// whose ID is also -1. The home icon takes precedence over the route icon when
				// both apply.
				if(Global.Settings.DefaultLocation >= 0 && Global.Settings.DefaultLocation == location.ID)
					m_graphics.DrawIcon(m_homeIcon, m_borderRect.Width - 20, y+2);
				else if(location.DefaultRoute)
					m_graphics.DrawIcon(m_viaIcon, m_borderRect.Width - 21, y+0);

				y += m_itemHeight;
				if(y < Height)
					m_graphics.DrawLine(m_penSep, 0, y-1, m_borderRect.Width, y-1);
			}
			m_graphics.DrawRectangle(m_borderPen, m_borderRect);
		}

		private int HitTest(int x, int y)
		{
			int yoffset = 0;
			int idx = 0;

			for(int i = 0; i < m_visibleCount; i++)
			{
				idx = i+m_scrollValue;
				// Mirrors DrawItems: index Length is the last location, and anything past it hits
				// nothing.
				if(idx > m_database.Locations.Length)
					return -1;
				if(y > yoffset && y < yoffset+m_itemHeight)
					return idx;
				yoffset += m_itemHeight;
				// Rows that would start below the control's height cannot be hit.
				if(yoffset > Height)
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
			if(m_bmp == null || m_bmp.Width != Width || m_bmp.Height != Height)
			{
				if(m_bmp != null)
				{
					m_graphics.Dispose();
					m_bmp.Dispose();
				}
				m_bmp = new Bitmap(Width, Height);
				m_graphics = Graphics.FromImage(m_bmp);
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
				// Accepts 0 to Length inclusive, matching the row numbering; -1, out-of-range
				// values and the current row are ignored.
				if(value >= 0 && value <= m_database.Locations.Length && value != m_selItem)
				{
					m_selItem = value;

					if(!Visible || m_visibleCount == 0)
						return;

					// Pages by whole screens. Example: with 11 visible rows and top row 0,
					// selecting 25 moves the top row through 0, 11 and 22 and stops at 22.
					if(m_selItem >= m_scrollValue + m_visibleCount)
					{
						while(m_scrollValue + m_visibleCount <= m_selItem)
							m_scrollValue += m_visibleCount;
						m_scrollValue = Math.Min(m_scrollValue, m_database.Locations.Length-1);
					}
					else if(m_selItem < m_scrollValue)
					{
						while(m_scrollValue > m_selItem)
							m_scrollValue -= m_visibleCount;
						m_scrollValue = Math.Max(0, m_scrollValue);
					}
					Invalidate();
				}
			}
		}
		
		public Location SelectedLocation
		{
			get
			{
				// Both row 0 and no selection (-1) map to the shared new-location entry.
				if(m_selItem <= 0)
					return NEW_LOCATION;
				return m_database.Locations[m_selItem-1];
			}
		}

		public override string Text
		{
			get
			{
				return SelectedLocation.Name;
			}
			// Renames whatever SelectedLocation returns, then stores it through
			// Database.UpdateLocation.
			set
			{
				SelectedLocation.Name = value;
				m_database.UpdateLocation(SelectedLocation);
			}
		}

		private void cm_Popup(Object sender, EventArgs e)
		{
			// Repaints at once, so the row picked in OnBeforeContextPopup is highlighted while the
			// menu is open.
			Invalidate();
			Update();
		}

		private void del_Click(Object sender, EventArgs e)
		{
			Location location = SelectedLocation;
			if(location == null)
				return;
		    // When LocationInUse reports the location, only a notice is shown and nothing is
		    // deleted.
		    if(m_database.LocationInUse(location))
		    {
				string message = Global.IsGerman ? "Dieser Ort wird verwendet und kann nicht gelöscht werden." : "This location is referenced and cannot be deleted.";
				string caption = Global.IsGerman ? "Hinweis" : "Note";
				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		        return;
		    }
			
			string question = Global.IsGerman ? "Ort löschen?" : "Delete location?";
            // Cancel is the default button, so deleting needs an explicit OK.
            if (MessageBox.Show(question, location.Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
            {
                int selIndex = SelectedItem;
                m_database.DeleteLocation(SelectedLocation);
                // The same index now shows the following location, or is clamped to the last row.
                // Example: with 5 locations and row 5 deleted, Min(5, 4) selects row 4.
                SelectedItem = Math.Min(selIndex, m_database.Locations.Length);
                // Needed because the setter ignores an unchanged index and then does not repaint.
                Invalidate();
            }
        }

	}
}
