/*
 * Starts the program, opens the database in the folder kept in the settings and holds it open
 * until the main screen closes. A list of five task rows takes the place of a designer label.
 * Tapping a row, or pressing Right or Enter, hands the selected row number to Next, which builds
 * the matching screen and shows it modally. The other screens reach the shared database through
 * the Database property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	/// <summary>
	/// The main screen, where the program starts. It holds the open database and opens the other
	/// screens from its list.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Construction

		public MainForm()
		{
			InitializeComponent();

			formBase = new FormBase(this);
			// The database is opened once here and closed in OnClosed; every screen opened from
			// Next works on this same instance.
			database = new Database(Global.Settings.DbPath);
			database.Open();

			icon = formBase.LoadIcon(@"logbook.ico");

			// The list takes the place of the designer label, as in EntriesForm.
			list = new IconListCtrl();
			list.Left = lblList.Left;
			list.Top = lblList.Top;
			list.Width = lblList.Width;
			list.Height = lblList.Height;
			Controls.Remove(lblList);
			Controls.Add(list);
			list.Click += new EventHandler(list_Click);

			if (Global.IsGerman)
			{
				// The row order must match the switch in Next: 0 new trip, 1 trip list, 2 export,
				// 3 locations, 4 settings, so adding or moving a row means changing that switch
				// too.
				list.Add(new IconListEntry(formBase.LoadIcon(@"newentry.ico"), "Neue Fahrt", "Eine Fahrt eintragen"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"report.ico"), "Fahrten", "Fahrten ansehen und ändern"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"toexcel.ico"), "Export", "Fahrten in eine CSV-Datei"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"locations.ico"), "Orte", "Orte anlegen und ändern"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"settings.ico"), "Einstellungen", "Ordner der Datenbank"));
			}
			else
			{
				list.Add(new IconListEntry(formBase.LoadIcon(@"newentry.ico"), "New trip", "Record a trip"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"report.ico"), "Trips", "View and edit the trips"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"toexcel.ico"), "Export", "Trips into a CSV file"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"locations.ico"), "Locations", "Add and change places"));
				list.Add(new IconListEntry(formBase.LoadIcon(@"settings.ico"), "Settings", "The database's folder"));
			}
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblSubtitle = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblList = new System.Windows.Forms.Label();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(48, 4);
			this.lblTitle.Size = new System.Drawing.Size(188, 18);
			this.lblTitle.Text = Global.IsGerman ? "Fahrtenbuch" : "Logbook";
			// 
			// lblSubtitle
			// 
			this.lblSubtitle.Location = new System.Drawing.Point(48, 22);
			this.lblSubtitle.Size = new System.Drawing.Size(188, 16);
			this.lblSubtitle.Text = Global.IsGerman ? "Bitte wählen Sie eine Aufgabe" : "Please choose a task";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(0, 42);
			this.panel1.Size = new System.Drawing.Size(240, 1);
			// 
			// lblList
			// 
			this.lblList.Location = new System.Drawing.Point(4, 46);
			this.lblList.Size = new System.Drawing.Size(232, 220);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblSubtitle);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblList);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Load += new System.EventHandler(this.MainForm_Load);
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Takes the title and, with it, the hardware buttons.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.Text = "LandetiaLog";
			Hotkeys.Grab(this.Text);
			// Selecting row 0 on load gives Up, Down and Enter a starting row.
			list.SelectedItem = 0;
		}

		/// <summary>
		/// Gives the hardware buttons back and closes the database.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			Hotkeys.Release();
			database.Close();
			base.OnClosed(e);
		}

		/// <summary>
		/// Draws the icon of the form
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawIcon(icon, 8, 4);
			base.OnPaint(e);
		}

		/// <summary>
		/// Up and Down move the selection; Left leaves the program; Right and Enter open the chosen
		/// screen.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyPreview, set in InitializeComponent, lets the form see these keys before the list
			// does; any limit on the row number is left to the list, and Next ignores numbers
			// outside 0 to 4.
			base.OnKeyDown(e);

			switch (e.KeyCode)
			{
				case Keys.Up:
					list.SelectedItem -= 1;
					break;
				case Keys.Down:
					list.SelectedItem += 1;
					break;
				case Keys.Left:
					Close();
					break;
				case Keys.Right:
				case Keys.Enter:
					Next();
					break;
			}
		}

		private void list_Click(object sender, System.EventArgs e)
		{
			Next();
		}

		/// <summary>
		/// Opens the screen of the chosen row; a tap outside every row opens nothing.
		/// </summary>
		private void Next()
		{
			Form form;
			switch (list.SelectedItem)
			{
				case 0:
					Record record = new Record();
					// Start and end both begin at the current time, which NewEntry1Form splits
					// into date and time fields; that form saves the trip as new while the
					// record's ID is 0.
					record.DateStart = record.DateEnd = DateTime.Now;
					form = new NewEntry1Form(this, record);
					break;
				case 1:
					form = new EntriesForm(this);
					break;
				case 2:
					form = new ExportForm(this);
					break;
				case 3:
					form = new LocationsForm(this);
					break;
				case 4:
					form = new SettingsForm(this);
					break;
				default:
					return;
			}
			// Every screen sets the same title in its Load handler, so the main form's title is
			// cleared before the dialog is shown.
			Text = null;
			Dialogs.ShowDialog(form, this);
		}
		#endregion

		#region Properties

		public Database Database
		{
			get { return database; }
		}
		#endregion

		#region Member Fields

		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblSubtitle;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblList;
		private IconListCtrl list;
		private Database database;
		private FormBase formBase;
		private Icon icon;
		#endregion
	}
}
