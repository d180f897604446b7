/*
 * Helper bound to one form that does three jobs. It replaces plain labels with IconLabel controls
 * in the same place, loads icons and bitmaps embedded under the "Pocket_Logbook.img." resource
 * prefix, and fills and selects location lists. Combo box items are Location objects. List view
 * items hold the location ID in ImageIndex, and Select(ListView, int[]) uses that ID to match
 * items.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	public class FormBase
	{
		#region Variables

		private Form form;

		#endregion

		#region Construction

		public FormBase(Form form)
		{
			this.form = form;
		}

		#endregion

		#region Form

		#region AddIconLabel

		/// <summary>
		/// Both overloads copy the label's bounds, add the new control to the label's parent,
		/// remove the label, and wire onClick. The label must already have a parent.
		/// </summary>
		public IconLabel AddIconLabel(Label label, string text, Image image, bool imageIsLeft, EventHandler onClick)
		{
			IconLabel iconLabel = new IconLabel(text, image, imageIsLeft);

			iconLabel.Left   = label.Left;
			iconLabel.Top    = label.Top;
			iconLabel.Width  = label.Width;
			iconLabel.Height = label.Height;

			label.Parent.Controls.Add(iconLabel);
			label.Parent.Controls.Remove(label);

			iconLabel.Click += onClick;

			return iconLabel;
		}

		public IconLabel AddIconLabel(Label label, string text, Icon icon, bool imageIsLeft, EventHandler onClick)
		{
			IconLabel iconLabel = new IconLabel(text, icon, imageIsLeft);

			iconLabel.Left   = label.Left;
			iconLabel.Top    = label.Top;
			iconLabel.Width  = label.Width;
			iconLabel.Height = label.Height;

			label.Parent.Controls.Add(iconLabel);
			label.Parent.Controls.Remove(label);

			iconLabel.Click += onClick;

			return iconLabel;
		}

		#endregion

		#region LoadIcon, LoadImage

		/// <summary>
		/// "back.ico" is read from the resource "Pocket_Logbook.img.back.ico"; the caller owns the
		/// returned object.
		/// </summary>
		public Icon LoadIcon(string name)
		{
			Icon icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Pocket_Logbook.img." + name));
			return icon;
		}

		public Image LoadImage(string name)
		{
			Image image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Pocket_Logbook.img." + name));
			return image;
		}

		#endregion

		#region GetControlName

		/// <summary>
		/// Scans the parent's public and non-public instance fields and returns the name of the
		/// first field holding this control, or null if none does.
		/// </summary>
		private string GetControlName(object sourceControl)
		{
			FieldInfo[] fields = ((Control)sourceControl).Parent.GetType().GetFields(BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
			foreach(FieldInfo field in fields)
			{
				object control = field.GetValue(((Control)sourceControl).Parent);
				if(control != null && control.Equals(sourceControl))
				{
					return field.Name;
				}
			}
			return null;
		}

		#endregion

		#region BuildLocationList

		public void BuildLocationList(ComboBox cmbLocations, Database db)
		{
			cmbLocations.Items.Clear();

			Location[] locations = db.Locations;
			for(int i = 0; i < locations.Length; ++i)
			{
				cmbLocations.Items.Add(locations[i]);

				// set default item
				if(Global.Settings.DefaultLocation == locations[i].ID)
				{
					// If several locations share the default ID, the last match wins; with no
					// match, the fallback below selects item 0.
					cmbLocations.SelectedIndex = i;
				}
			}

			// If no location was selected, select first item
			if(cmbLocations.Items.Count > 0 && cmbLocations.SelectedIndex < 0)
			{
				cmbLocations.SelectedIndex = 0;
			}
		}

		public void BuildLocationList(ListView lvLocations, Database db)
		{
			lvLocations.Items.Clear();

			Location[] locations = db.Locations;
			for(int i = 0; i < locations.Length; ++i)
			{
				ListViewItem item = new ListViewItem(locations[i].Name);
				// ImageIndex stores the location ID, not an image index, so the Select overloads
				// can map items back to locations.
				item.ImageIndex = locations[i].ID;
				lvLocations.Items.Add(item);

				if(locations[i].DefaultRoute)
				{
					item.Checked = true;
				}
			}
		}

		public void BuildLocationList(ListView lvLocations, Database db, int[] selected)
		{
			lvLocations.Items.Clear();

			Location[] locations = db.Locations;
			for(int i = 0; i < locations.Length; ++i)
			{
				ListViewItem item = new ListViewItem(locations[i].Name);
				item.ImageIndex = locations[i].ID;
				lvLocations.Items.Add(item);

				// Linear search of selected for each location; items whose ID is not listed keep
				// the unchecked state of a new item.
				for(int j = 0; j < selected.Length; ++j)
				{
					if(locations[i].ID == selected[j])
					{
						lvLocations.Items[i].Checked = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Items must be Location objects; if no ID matches, the current selection stays as it is.
		/// </summary>
		public void Select(ComboBox cmbLocations, int id)
		{
			for(int i = 0; i < cmbLocations.Items.Count; ++i)
			{
				if(((Location)cmbLocations.Items[i]).ID == id)
				{
					cmbLocations.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// For each item, every non-matching id scanned before a match unchecks it, and a match
		/// checks it. So with non-empty ids an item ends checked exactly when its ImageIndex is
		/// listed, while an empty array changes nothing. Only the first checked item is scrolled
		/// into view.
		/// </summary>
		public void Select(ListView lvLocations, int[] ids)
		{
			bool first = false;
			for(int i = 0; i < lvLocations.Items.Count; ++i)
			{
				for(int j = 0; j < ids.Length; ++j)
				{
					if(lvLocations.Items[i].ImageIndex == ids[j])
					{
						lvLocations.Items[i].Checked = true;
						if(first)
						{
							break;
						}

						lvLocations.EnsureVisible(i);
						first = true;
						break;
					}
					else
					{
						lvLocations.Items[i].Checked = false;
					}
				}
			}
		}

		#endregion
		#endregion
	}
}
