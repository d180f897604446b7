/*
 * Fills the trip editor from a Record, lets the user change it and writes it back on Save. The
 * constructor loads the location lists from the main form's database. For a saved trip it also
 * selects the origin and destination and ticks the stops. Next parses the odometer readings,
 * rebuilds both times and collects the ticked stops. It then passes the record and the stops to
 * the database as a new trip or an update. The record is the caller's own object, so its fields
 * change in place.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	/// <summary>
	/// Edits one trip: a new one (ID 0) or a saved one. The forward label saves it, back closes
	/// without saving.
	/// </summary>
	public class NewEntry1Form : System.Windows.Forms.Form
	{
		#region Construction

		public NewEntry1Form(MainForm mainForm, Record record)
		{
			Cursor.Current = Cursors.WaitCursor;
			InitializeComponent();

			this.mainForm = mainForm;
			this.record = record;
			formBase = new FormBase(this);
			icon = formBase.LoadIcon(@"newentry.ico");

			Database db = mainForm.Database;
			formBase.BuildLocationList(cmbOrigin, db);
			formBase.BuildLocationList(cmbDestination, db);
			// ID 0 marks a trip not yet stored; for any other ID the stops saved for it are read
			// back through Via and ticked.
			if (record.ID == 0)
			{
				// A new trip starts with the default-route locations ticked.
				formBase.BuildLocationList(lvVia, db);
			}
			else
			{
				formBase.Select(cmbOrigin, record.OriginId);
				formBase.Select(cmbDestination, record.DestinationId);
				formBase.BuildLocationList(lvVia, db, db.Via(record.ID));
			}

			// The hour goes first, because a minute rounded up to the next hour moves it on.
			dtpStart.Value = record.DateStart.Date;
			tpStart.Hour = record.DateStart.Hour;
			tpStart.Minute = record.DateStart.Minute;
			dtpEnd.Value = record.DateEnd.Date;
			tpEnd.Hour = record.DateEnd.Hour;
			tpEnd.Minute = record.DateEnd.Minute;
			txtKmStart.Text = record.KmStart.ToString();
			txtKmEnd.Text = record.KmEnd.ToString();
			txtNotes.Text = record.Notes;

			if (Global.IsGerman)
			{
				lblTitle.Text = (record.ID == 0) ? "Neue Fahrt" : "Fahrt bearbeiten";
				formBase.AddIconLabel(lblFinish, "Zurück", formBase.LoadIcon(@"back.ico"), true, new EventHandler(Finish_Click));
				formBase.AddIconLabel(lblNext, "Speichern", formBase.LoadIcon(@"next.ico"), false, new EventHandler(Next_Click));
			}
			else
			{
				lblTitle.Text = (record.ID == 0) ? "New trip" : "Edit trip";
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
			this.lblStart = new System.Windows.Forms.Label();
			this.dtpStart = new System.Windows.Forms.DateTimePicker();
			this.tpStart = new TimePicker();
			this.lblKmStart = new System.Windows.Forms.Label();
			this.txtKmStart = new System.Windows.Forms.TextBox();
			this.lblOrigin = new System.Windows.Forms.Label();
			this.cmbOrigin = new System.Windows.Forms.ComboBox();
			this.lblEnd = new System.Windows.Forms.Label();
			this.dtpEnd = new System.Windows.Forms.DateTimePicker();
			this.tpEnd = new TimePicker();
			this.lblKmEnd = new System.Windows.Forms.Label();
			this.txtKmEnd = new System.Windows.Forms.TextBox();
			this.lblDestination = new System.Windows.Forms.Label();
			this.cmbDestination = new System.Windows.Forms.ComboBox();
			this.lblVia = new System.Windows.Forms.Label();
			this.lvVia = new System.Windows.Forms.ListView();
			this.lblNotes = new System.Windows.Forms.Label();
			this.txtNotes = new System.Windows.Forms.TextBox();
			this.lblFinish = new System.Windows.Forms.Label();
			this.lblNext = new System.Windows.Forms.Label();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(48, 4);
			this.lblTitle.Size = new System.Drawing.Size(188, 18);
			// 
			// lblSubtitle
			// 
			this.lblSubtitle.Location = new System.Drawing.Point(48, 22);
			this.lblSubtitle.Size = new System.Drawing.Size(188, 16);
			this.lblSubtitle.Text = Global.IsGerman ? "Abfahrt, Ankunft und Route" : "Departure, arrival and route";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(0, 42);
			this.panel1.Size = new System.Drawing.Size(240, 1);
			// 
			// lblStart, dtpStart, tpStart
			// 
			this.lblStart.Location = new System.Drawing.Point(4, 48);
			this.lblStart.Size = new System.Drawing.Size(58, 18);
			this.lblStart.Text = Global.IsGerman ? "Abfahrt" : "Start";
			this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpStart.Location = new System.Drawing.Point(62, 46);
			this.dtpStart.Size = new System.Drawing.Size(96, 20);
			this.tpStart.Location = new System.Drawing.Point(162, 46);
			this.tpStart.Size = new System.Drawing.Size(74, 20);
			// 
			// lblKmStart, txtKmStart
			// 
			this.lblKmStart.Location = new System.Drawing.Point(4, 70);
			this.lblKmStart.Size = new System.Drawing.Size(58, 18);
			this.lblKmStart.Text = Global.IsGerman ? "km-Stand" : "Odometer";
			this.txtKmStart.Location = new System.Drawing.Point(62, 68);
			this.txtKmStart.Size = new System.Drawing.Size(96, 20);
			// 
			// lblOrigin, cmbOrigin
			// 
			this.lblOrigin.Location = new System.Drawing.Point(4, 92);
			this.lblOrigin.Size = new System.Drawing.Size(58, 18);
			this.lblOrigin.Text = Global.IsGerman ? "Von" : "From";
			this.cmbOrigin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrigin.Location = new System.Drawing.Point(62, 90);
			this.cmbOrigin.Size = new System.Drawing.Size(174, 20);
			// 
			// lblEnd, dtpEnd, tpEnd
			// 
			this.lblEnd.Location = new System.Drawing.Point(4, 114);
			this.lblEnd.Size = new System.Drawing.Size(58, 18);
			this.lblEnd.Text = Global.IsGerman ? "Ankunft" : "End";
			this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpEnd.Location = new System.Drawing.Point(62, 112);
			this.dtpEnd.Size = new System.Drawing.Size(96, 20);
			this.tpEnd.Location = new System.Drawing.Point(162, 112);
			this.tpEnd.Size = new System.Drawing.Size(74, 20);
			// 
			// lblKmEnd, txtKmEnd
			// 
			this.lblKmEnd.Location = new System.Drawing.Point(4, 136);
			this.lblKmEnd.Size = new System.Drawing.Size(58, 18);
			this.lblKmEnd.Text = Global.IsGerman ? "km-Stand" : "Odometer";
			this.txtKmEnd.Location = new System.Drawing.Point(62, 134);
			this.txtKmEnd.Size = new System.Drawing.Size(96, 20);
			// 
			// lblDestination, cmbDestination
			// 
			this.lblDestination.Location = new System.Drawing.Point(4, 158);
			this.lblDestination.Size = new System.Drawing.Size(58, 18);
			this.lblDestination.Text = Global.IsGerman ? "Nach" : "To";
			this.cmbDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDestination.Location = new System.Drawing.Point(62, 156);
			this.cmbDestination.Size = new System.Drawing.Size(174, 20);
			// 
			// lblVia, lvVia
			// 
			this.lblVia.Location = new System.Drawing.Point(4, 180);
			this.lblVia.Size = new System.Drawing.Size(58, 18);
			this.lblVia.Text = Global.IsGerman ? "Über" : "Via";
			this.lvVia.CheckBoxes = true;
			this.lvVia.View = System.Windows.Forms.View.List;
			this.lvVia.Location = new System.Drawing.Point(62, 178);
			this.lvVia.Size = new System.Drawing.Size(174, 40);
			// 
			// lblNotes, txtNotes
			// 
			this.lblNotes.Location = new System.Drawing.Point(4, 222);
			this.lblNotes.Size = new System.Drawing.Size(58, 18);
			this.lblNotes.Text = Global.IsGerman ? "Notiz" : "Notes";
			this.txtNotes.Location = new System.Drawing.Point(62, 220);
			this.txtNotes.Size = new System.Drawing.Size(174, 20);
			// 
			// lblFinish, lblNext
			// 
			this.lblFinish.Location = new System.Drawing.Point(4, 246);
			this.lblFinish.Size = new System.Drawing.Size(110, 18);
			this.lblNext.Location = new System.Drawing.Point(126, 246);
			this.lblNext.Size = new System.Drawing.Size(110, 18);
			// 
			// NewEntry1Form
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblSubtitle);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblStart);
			this.Controls.Add(this.dtpStart);
			this.Controls.Add(this.tpStart);
			this.Controls.Add(this.lblKmStart);
			this.Controls.Add(this.txtKmStart);
			this.Controls.Add(this.lblOrigin);
			this.Controls.Add(this.cmbOrigin);
			this.Controls.Add(this.lblEnd);
			this.Controls.Add(this.dtpEnd);
			this.Controls.Add(this.tpEnd);
			this.Controls.Add(this.lblKmEnd);
			this.Controls.Add(this.txtKmEnd);
			this.Controls.Add(this.lblDestination);
			this.Controls.Add(this.cmbDestination);
			this.Controls.Add(this.lblVia);
			this.Controls.Add(this.lvVia);
			this.Controls.Add(this.lblNotes);
			this.Controls.Add(this.txtNotes);
			this.Controls.Add(this.lblFinish);
			this.Controls.Add(this.lblNext);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Load += new System.EventHandler(this.NewEntry1Form_Load);
		}
		#endregion

		#region Event Handlers

		private void NewEntry1Form_Load(object sender, System.EventArgs e)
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
		/// Puts the fields into the record and saves it with the ticked stops, in list order.
		/// </summary>
		private void Next()
		{
			int kmStart, kmEnd;
			// Both readings are parsed before the record is touched, so a bad entry leaves the
			// record unchanged; an empty box, letters or a number beyond the Int32 range make
			// Parse throw, the error goes to Global.HandleError and the form stays open.
			try
			{
				kmStart = Int32.Parse(txtKmStart.Text);
				kmEnd = Int32.Parse(txtKmEnd.Text);
			}
			catch (Exception ex)
			{
				Global.HandleError(this, ex);
				return;
			}

			// The picker's date is taken at midnight and the picked hour and minute are added, so
			// 14 and 30 in the time picker give 14:30 on the picked day.
			record.DateStart = dtpStart.Value.Date.AddHours(tpStart.Hour).AddMinutes(tpStart.Minute);
			record.KmStart = kmStart;
			record.OriginId = LocationId(cmbOrigin);
			record.DateEnd = dtpEnd.Value.Date.AddHours(tpEnd.Hour).AddMinutes(tpEnd.Minute);
			record.KmEnd = kmEnd;
			record.DestinationId = LocationId(cmbDestination);
			record.Notes = txtNotes.Text;

			ArrayList stops = new ArrayList();
			foreach (ListViewItem item in lvVia.Items)
			{
				// ImageIndex carries the location ID (see FormBase.BuildLocationList).
				if (item.Checked)
					stops.Add(item.ImageIndex);
			}
			// ToArray with typeof(int) unboxes the collected IDs into an int array in list order;
			// with nothing ticked the array is empty.
			int[] via = (int[])stops.ToArray(typeof(int));

			// NewRecord takes the record by ref, so afterwards the field holds whatever record the
			// database leaves there.
			if (record.ID == 0)
				mainForm.Database.NewRecord(ref record, via);
			else
				mainForm.Database.UpdateRecord(record, via);
			Close();
		}

		/// <summary>
		/// -1 when no location is chosen.
		/// </summary>
		private int LocationId(ComboBox cmbLocations)
		{
			// The combo items are Location objects, which this cast relies on; SelectedItem is
			// null when nothing is chosen.
			Location location = (Location)cmbLocations.SelectedItem;
			return (location != null) ? location.ID : -1;
		}
		#endregion

		#region Member Fields

		private MainForm mainForm;
		private Record record;
		private FormBase formBase;
		private Icon icon;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblSubtitle;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.DateTimePicker dtpStart;
		private TimePicker tpStart;
		private System.Windows.Forms.Label lblKmStart;
		private System.Windows.Forms.TextBox txtKmStart;
		private System.Windows.Forms.Label lblOrigin;
		private System.Windows.Forms.ComboBox cmbOrigin;
		private System.Windows.Forms.Label lblEnd;
		private System.Windows.Forms.DateTimePicker dtpEnd;
		private TimePicker tpEnd;
		private System.Windows.Forms.Label lblKmEnd;
		private System.Windows.Forms.TextBox txtKmEnd;
		private System.Windows.Forms.Label lblDestination;
		private System.Windows.Forms.ComboBox cmbDestination;
		private System.Windows.Forms.Label lblVia;
		private System.Windows.Forms.ListView lvVia;
		private System.Windows.Forms.Label lblNotes;
		private System.Windows.Forms.TextBox txtNotes;
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.Label lblNext;
		#endregion
	}
}
