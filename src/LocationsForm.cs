/*
 * Edits the open database's locations through a list control, a name box and two flags. The
 * constructor puts the location list where the designer's placeholder label was. Tapping a row
 * copies that location into the fields. Save then creates a location or renames the selected one,
 * writes the home flag into the global settings and selects the saved row again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	/// <summary>
	/// Adds, renames and marks the locations: the home location, where a new trip starts, and the
	/// default-route locations, its ticked stops. Delete is the list's own menu.
	/// </summary>
	public class LocationsForm : System.Windows.Forms.Form
	{
		#region Construction

		public LocationsForm(MainForm mainForm)
		{
			// The wait cursor set here is reset in LocationsForm_Load, so it stays up while the
			// icons and the list load.
			Cursor.Current = Cursors.WaitCursor;
			InitializeComponent();

			this.mainForm = mainForm;
			formBase = new FormBase(this);
			icon = formBase.LoadIcon(@"locations.ico");

			// The list takes the place of the designer label, as in EntriesForm.
			locations = new LocationListCtrl(mainForm.Database, formBase.LoadIcon(@"home.ico"), formBase.LoadIcon(@"via.ico"));
			// Copying the placeholder's bounds lets the designer layout decide where the list
			// goes; the label is then removed so that only the list fills that area.
			locations.Left = lblLocations.Left;
			locations.Top = lblLocations.Top;
			locations.Width = lblLocations.Width;
			locations.Height = lblLocations.Height;
			Controls.Remove(lblLocations);
			Controls.Add(locations);
			locations.Click += new EventHandler(locations_Click);

			if (Global.IsGerman)
			{
				formBase.AddIconLabel(lblFinish, "Zurück", formBase.LoadIcon(@"back.ico"), true, new EventHandler(Finish_Click));
				formBase.AddIconLabel(lblNext, "Speichern", formBase.LoadIcon(@"next.ico"), false, new EventHandler(Next_Click));
			}
			else
			{
				formBase.AddIconLabel(lblFinish, "Back", formBase.LoadIcon(@"back.ico"), true, new EventHandler(Finish_Click));
				formBase.AddIconLabel(lblNext, "Save", formBase.LoadIcon(@"next.ico"), false, new EventHandler(Next_Click));
			}
		}
		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblSubtitle = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblLocations = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.chkHome = new System.Windows.Forms.CheckBox();
			this.chkDefaultRoute = new System.Windows.Forms.CheckBox();
			this.lblFinish = new System.Windows.Forms.Label();
			this.lblNext = new System.Windows.Forms.Label();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(48, 4);
			this.lblTitle.Size = new System.Drawing.Size(188, 18);
			this.lblTitle.Text = Global.IsGerman ? "Orte" : "Locations";
			// 
			// lblSubtitle
			// 
			this.lblSubtitle.Location = new System.Drawing.Point(48, 22);
			this.lblSubtitle.Size = new System.Drawing.Size(188, 16);
			this.lblSubtitle.Text = Global.IsGerman ? "Orte anlegen und ändern" : "Add and change places";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(0, 42);
			this.panel1.Size = new System.Drawing.Size(240, 1);
			// 
			// lblLocations
			// 
			this.lblLocations.Location = new System.Drawing.Point(4, 48);
			this.lblLocations.Size = new System.Drawing.Size(232, 130);
			// 
			// lblName, txtName
			// 
			this.lblName.Location = new System.Drawing.Point(4, 186);
			this.lblName.Size = new System.Drawing.Size(44, 18);
			this.lblName.Text = "Name";
			this.txtName.Location = new System.Drawing.Point(48, 184);
			this.txtName.Size = new System.Drawing.Size(188, 20);
			// 
			// chkHome, chkDefaultRoute
			// 
			this.chkHome.Location = new System.Drawing.Point(4, 210);
			this.chkHome.Size = new System.Drawing.Size(100, 20);
			this.chkHome.Text = Global.IsGerman ? "Zuhause" : "Home";
			this.chkDefaultRoute.Location = new System.Drawing.Point(108, 210);
			this.chkDefaultRoute.Size = new System.Drawing.Size(128, 20);
			this.chkDefaultRoute.Text = Global.IsGerman ? "Standardroute" : "Default route";
			// 
			// lblFinish, lblNext
			// 
			this.lblFinish.Location = new System.Drawing.Point(4, 246);
			this.lblFinish.Size = new System.Drawing.Size(110, 18);
			this.lblNext.Location = new System.Drawing.Point(126, 246);
			this.lblNext.Size = new System.Drawing.Size(110, 18);
			// 
			// LocationsForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblSubtitle);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblLocations);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.chkHome);
			this.Controls.Add(this.chkDefaultRoute);
			this.Controls.Add(this.lblFinish);
			this.Controls.Add(this.lblNext);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Load += new System.EventHandler(this.LocationsForm_Load);
		}
		#endregion

		#region Event Handlers

		private void LocationsForm_Load(object sender, System.EventArgs e)
		{
			this.Text = "LandetiaLog";
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Draws the icon of the form
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawIcon(icon, 8, 4);
			base.OnPaint(e);
		}

		private void Finish_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void Next_Click(object sender, System.EventArgs e)
		{
			Next();
		}

		/// <summary>
		/// Shows the tapped location's name and flags; row 0, "New Location...", clears them.
		/// </summary>
		private void locations_Click(object sender, System.EventArgs e)
		{
			Location location = locations.SelectedLocation;
			// A SelectedItem of 0 or less counts as the new-location row; the conditions below
			// short-circuit on isNew, so location is not dereferenced in that case.
			bool isNew = locations.SelectedItem <= 0;
			txtName.Text = isNew ? "" : location.Name;
			chkHome.Checked = !isNew && Global.Settings.DefaultLocation == location.ID;
			chkDefaultRoute.Checked = !isNew && location.DefaultRoute;
		}

		/// <summary>
		/// Saves a new location on row 0, else the chosen one, and keeps it selected.
		/// </summary>
		private void Next()
		{
			if (txtName.Text.Trim().Length == 0)
			{
				MessageBox.Show(Global.IsGerman ? "Bitte einen Namen eingeben." : "Please enter a name.",
					Global.IsGerman ? "Hinweis" : "Note", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				return;
			}

			Location location;
			if (locations.SelectedItem <= 0)
			{
				// NewLocation receives the variable by ref, so the ID read below for the home flag
				// is whatever the call leaves in it, not necessarily this 0.
				location = new Location(0, txtName.Text);
				location.DefaultRoute = chkDefaultRoute.Checked;
				mainForm.Database.NewLocation(ref location);
			}
			else
			{
				location = locations.SelectedLocation;
				location.DefaultRoute = chkDefaultRoute.Checked;
				// The control's Text renames the location and saves it with UpdateLocation.
				locations.Text = txtName.Text;
			}

			// -1 marks that there is no home location; it is written only when this location was
			// home and the box is now clear, so another location's home mark stays as it is.
			if (chkHome.Checked)
				Global.Settings.DefaultLocation = location.ID;
			else if (Global.Settings.DefaultLocation == location.ID)
				Global.Settings.DefaultLocation = -1;

			// A new or renamed location moves to its place in the sorted list.
			locations.SelectedItem = Array.IndexOf(mainForm.Database.Locations, location) + 1;
			// Invalidate repaints after the rename and reselection; with the offset of one above,
			// a location at array index 3 lands on row 4, and one not found gives -1 + 1, row 0.
			locations.Invalidate();
		}
		#endregion

		#region Member Fields

		private MainForm mainForm;
		private FormBase formBase;
		private Icon icon;
		private LocationListCtrl locations;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblSubtitle;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblLocations;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.CheckBox chkHome;
		private System.Windows.Forms.CheckBox chkDefaultRoute;
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.Label lblNext;
		#endregion
	}
}
