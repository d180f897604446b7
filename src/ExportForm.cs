/*
 * Lets the user export every trip from the main form's database as a semicolon-separated CSV file.
 * The constructor builds the controls and uses a FormBase to swap the two placeholder labels for
 * clickable icon labels. The Load handler then fills the target combo box and sets a dated default
 * file name. Next writes a header row and one row per record, updating the progress bar and label
 * as it goes. Back and Export can be triggered by their labels or by the Left, Right and Enter
 * keys.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	public class ExportForm : Form
	{
		#region WinForms designer vars
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cmbExportLocation;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblExportFile;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblProgress;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.Label lblLocationsSubtitle;
		private System.Windows.Forms.Label lblLocationsTitle;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.Label lblNext;
		#endregion

		#region private vars
		/// <summary>
		/// Source of the Database whose records and locations are exported.
		/// </summary>
		private MainForm mainForm;
		private FormBase formBase;
		private Icon icon;
		private IconLabel lblBack;
		private IconLabel lblExport;
		private System.Windows.Forms.Label lblExportUnregistered;
		/// <summary>
		/// Personal folder as listed in the combo box, with any leading '\' removed; Next compares
		/// the selected item with it to put that character back.
		/// </summary>
		private string myDocs;
		#endregion

		public ExportForm(MainForm mainForm)
		{
			// Set here and reset only at the end of ExportForm_Load, so the wait cursor covers
			// both building and filling the form.
			Cursor.Current = Cursors.WaitCursor;

			InitializeComponent();
			this.Load += new EventHandler(this.ExportForm_Load);

			this.mainForm = mainForm;
			// Bound to this form; it loads the embedded icons and replaces lblFinish and lblNext
			// with icon labels.
			this.formBase = new FormBase(this);

			// Hide progess bar
			this.lblProgress.Visible = false;
			this.progressBar.Visible = false;

			// load icon
			this.icon = this.formBase.LoadIcon("toexcel.ico");

			// AddIconLabel takes over each placeholder's bounds and removes it from its parent.
			// Back draws its icon on the left and Export draws its icon on the right.
			if(Global.IsGerman) {
				this.lblBack = this.formBase.AddIconLabel(this.lblFinish, "Zurück", this.formBase.LoadIcon("back.ico"), true, new EventHandler(this.Finish_Click));
				this.lblExport = this.formBase.AddIconLabel(this.lblNext, "Exportieren", this.formBase.LoadIcon("next.ico"), false, new EventHandler(this.Next_Click));
			} else {
				this.lblBack = this.formBase.AddIconLabel(this.lblFinish, "Back", this.formBase.LoadIcon("back.ico"), true, new EventHandler(this.Finish_Click));
				this.lblExport = this.formBase.AddIconLabel(this.lblNext, "Export", this.formBase.LoadIcon("next.ico"), false, new EventHandler(this.Next_Click));
			}
		}

		/// <summary>
		/// Only the toolbar icon loaded in the constructor is released here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && this.icon != null)
				this.icon.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExportForm));
			this.panel2 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.menu = new System.Windows.Forms.MainMenu();
			this.lblFinish = new System.Windows.Forms.Label();
			this.lblLocationsSubtitle = new System.Windows.Forms.Label();
			this.lblLocationsTitle = new System.Windows.Forms.Label();
			this.lblNext = new System.Windows.Forms.Label();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.label3 = new System.Windows.Forms.Label();
			this.cmbExportLocation = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblExportFile = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lblProgress = new System.Windows.Forms.Label();
			this.lblExportUnregistered = new System.Windows.Forms.Label();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label4);
			this.panel2.Enabled = ((bool)(resources.GetObject("panel2.Enabled")));
			this.panel2.Location = ((System.Drawing.Point)(resources.GetObject("panel2.Location")));
			this.panel2.Size = ((System.Drawing.Size)(resources.GetObject("panel2.Size")));
			this.panel2.Text = resources.GetString("panel2.Text");
			this.panel2.Visible = ((bool)(resources.GetObject("panel2.Visible")));
			// 
			// label4
			// 
			this.label4.Enabled = ((bool)(resources.GetObject("label4.Enabled")));
			this.label4.Font = ((System.Drawing.Font)(resources.GetObject("label4.Font")));
			this.label4.ForeColor = System.Drawing.Color.RoyalBlue;
			this.label4.Location = ((System.Drawing.Point)(resources.GetObject("label4.Location")));
			this.label4.Size = ((System.Drawing.Size)(resources.GetObject("label4.Size")));
			this.label4.Text = resources.GetString("label4.Text");
			this.label4.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label4.TextAlign")));
			this.label4.Visible = ((bool)(resources.GetObject("label4.Visible")));
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Enabled = ((bool)(resources.GetObject("panel1.Enabled")));
			this.panel1.Location = ((System.Drawing.Point)(resources.GetObject("panel1.Location")));
			this.panel1.Size = ((System.Drawing.Size)(resources.GetObject("panel1.Size")));
			this.panel1.Text = resources.GetString("panel1.Text");
			this.panel1.Visible = ((bool)(resources.GetObject("panel1.Visible")));
			// 
			// lblFinish
			// 
			this.lblFinish.Enabled = ((bool)(resources.GetObject("lblFinish.Enabled")));
			this.lblFinish.Font = ((System.Drawing.Font)(resources.GetObject("lblFinish.Font")));
			this.lblFinish.Location = ((System.Drawing.Point)(resources.GetObject("lblFinish.Location")));
			this.lblFinish.Size = ((System.Drawing.Size)(resources.GetObject("lblFinish.Size")));
			this.lblFinish.Text = resources.GetString("lblFinish.Text");
			this.lblFinish.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFinish.TextAlign")));
			this.lblFinish.Visible = ((bool)(resources.GetObject("lblFinish.Visible")));
			// 
			// lblLocationsSubtitle
			// 
			this.lblLocationsSubtitle.Enabled = ((bool)(resources.GetObject("lblLocationsSubtitle.Enabled")));
			this.lblLocationsSubtitle.Font = ((System.Drawing.Font)(resources.GetObject("lblLocationsSubtitle.Font")));
			this.lblLocationsSubtitle.Location = ((System.Drawing.Point)(resources.GetObject("lblLocationsSubtitle.Location")));
			this.lblLocationsSubtitle.Size = ((System.Drawing.Size)(resources.GetObject("lblLocationsSubtitle.Size")));
			this.lblLocationsSubtitle.Text = resources.GetString("lblLocationsSubtitle.Text");
			this.lblLocationsSubtitle.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblLocationsSubtitle.TextAlign")));
			this.lblLocationsSubtitle.Visible = ((bool)(resources.GetObject("lblLocationsSubtitle.Visible")));
			// 
			// lblLocationsTitle
			// 
			this.lblLocationsTitle.Enabled = ((bool)(resources.GetObject("lblLocationsTitle.Enabled")));
			this.lblLocationsTitle.Font = ((System.Drawing.Font)(resources.GetObject("lblLocationsTitle.Font")));
			this.lblLocationsTitle.Location = ((System.Drawing.Point)(resources.GetObject("lblLocationsTitle.Location")));
			this.lblLocationsTitle.Size = ((System.Drawing.Size)(resources.GetObject("lblLocationsTitle.Size")));
			this.lblLocationsTitle.Text = resources.GetString("lblLocationsTitle.Text");
			this.lblLocationsTitle.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblLocationsTitle.TextAlign")));
			this.lblLocationsTitle.Visible = ((bool)(resources.GetObject("lblLocationsTitle.Visible")));
			// 
			// lblNext
			// 
			this.lblNext.Enabled = ((bool)(resources.GetObject("lblNext.Enabled")));
			this.lblNext.Font = ((System.Drawing.Font)(resources.GetObject("lblNext.Font")));
			this.lblNext.Location = ((System.Drawing.Point)(resources.GetObject("lblNext.Location")));
			this.lblNext.Size = ((System.Drawing.Size)(resources.GetObject("lblNext.Size")));
			this.lblNext.Text = resources.GetString("lblNext.Text");
			this.lblNext.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblNext.TextAlign")));
			this.lblNext.Visible = ((bool)(resources.GetObject("lblNext.Visible")));
			// 
			// label3
			// 
			this.label3.Enabled = ((bool)(resources.GetObject("label3.Enabled")));
			this.label3.Font = ((System.Drawing.Font)(resources.GetObject("label3.Font")));
			this.label3.Location = ((System.Drawing.Point)(resources.GetObject("label3.Location")));
			this.label3.Size = ((System.Drawing.Size)(resources.GetObject("label3.Size")));
			this.label3.Text = resources.GetString("label3.Text");
			this.label3.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label3.TextAlign")));
			this.label3.Visible = ((bool)(resources.GetObject("label3.Visible")));
			// 
			// cmbExportLocation
			// 
			this.cmbExportLocation.Enabled = ((bool)(resources.GetObject("cmbExportLocation.Enabled")));
			this.cmbExportLocation.Font = ((System.Drawing.Font)(resources.GetObject("cmbExportLocation.Font")));
			this.cmbExportLocation.Location = ((System.Drawing.Point)(resources.GetObject("cmbExportLocation.Location")));
			this.cmbExportLocation.Size = ((System.Drawing.Size)(resources.GetObject("cmbExportLocation.Size")));
			this.cmbExportLocation.Text = resources.GetString("cmbExportLocation.Text");
			this.cmbExportLocation.Visible = ((bool)(resources.GetObject("cmbExportLocation.Visible")));
			// 
			// label1
			// 
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// lblExportFile
			// 
			this.lblExportFile.Enabled = ((bool)(resources.GetObject("lblExportFile.Enabled")));
			this.lblExportFile.Font = ((System.Drawing.Font)(resources.GetObject("lblExportFile.Font")));
			this.lblExportFile.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lblExportFile.Location = ((System.Drawing.Point)(resources.GetObject("lblExportFile.Location")));
			this.lblExportFile.Size = ((System.Drawing.Size)(resources.GetObject("lblExportFile.Size")));
			this.lblExportFile.Text = resources.GetString("lblExportFile.Text");
			this.lblExportFile.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblExportFile.TextAlign")));
			this.lblExportFile.Visible = ((bool)(resources.GetObject("lblExportFile.Visible")));
			// 
			// progressBar
			// 
			this.progressBar.Enabled = ((bool)(resources.GetObject("progressBar.Enabled")));
			this.progressBar.Location = ((System.Drawing.Point)(resources.GetObject("progressBar.Location")));
			this.progressBar.Size = ((System.Drawing.Size)(resources.GetObject("progressBar.Size")));
			this.progressBar.Text = resources.GetString("progressBar.Text");
			this.progressBar.Visible = ((bool)(resources.GetObject("progressBar.Visible")));
			// 
			// lblProgress
			// 
			this.lblProgress.Enabled = ((bool)(resources.GetObject("lblProgress.Enabled")));
			this.lblProgress.Font = ((System.Drawing.Font)(resources.GetObject("lblProgress.Font")));
			this.lblProgress.Location = ((System.Drawing.Point)(resources.GetObject("lblProgress.Location")));
			this.lblProgress.Size = ((System.Drawing.Size)(resources.GetObject("lblProgress.Size")));
			this.lblProgress.Text = resources.GetString("lblProgress.Text");
			this.lblProgress.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProgress.TextAlign")));
			this.lblProgress.Visible = ((bool)(resources.GetObject("lblProgress.Visible")));
			// 
			// lblExportUnregistered
			// 
			this.lblExportUnregistered.Enabled = ((bool)(resources.GetObject("lblExportUnregistered.Enabled")));
			this.lblExportUnregistered.Font = ((System.Drawing.Font)(resources.GetObject("lblExportUnregistered.Font")));
			this.lblExportUnregistered.Location = ((System.Drawing.Point)(resources.GetObject("lblExportUnregistered.Location")));
			this.lblExportUnregistered.Size = ((System.Drawing.Size)(resources.GetObject("lblExportUnregistered.Size")));
			this.lblExportUnregistered.Text = resources.GetString("lblExportUnregistered.Text");
			this.lblExportUnregistered.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblExportUnregistered.TextAlign")));
			this.lblExportUnregistered.Visible = ((bool)(resources.GetObject("lblExportUnregistered.Visible")));
			// 
			// ExportForm
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.lblExportUnregistered);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lblExportFile);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cmbExportLocation);
			this.Controls.Add(this.lblNext);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblFinish);
			this.Controls.Add(this.lblLocationsSubtitle);
			this.Controls.Add(this.lblLocationsTitle);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.menu;
			this.MinimizeBox = false;
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		//
		// Event handler
		//

		#region ExportForm_Load
		private void ExportForm_Load(object sender, System.EventArgs e)
		{
			this.Text = "LandetiaLog";
			// The yyyyMMdd stamp gives one file name per day, so a second export on the same day
			// replaces the first (see Next).
			this.lblExportFile.Text = Global.IsGerman ? "Fahrtenbuch_" + DateTime.Now.ToString("yyyyMMdd") + ".csv" :
		    "Logbook_" + DateTime.Now.ToString("yyyyMMdd") + ".csv";
			// Index 0 serves only as a label; Next maps it to Global.ProgramLocation instead of
			// using this text.
			if(Global.IsGerman)
				this.cmbExportLocation.Items.Add("Programmverzeichnis");
			else
				this.cmbExportLocation.Items.Add("Program directory");
			lblExportUnregistered.Visible=!Global.Registered;
			this.myDocs = Util.FileSystem.GetPersonalFolder();
			// Remove leading '\'
			if(this.myDocs.StartsWith("\\")) {
				// For example "\X" becomes "X" in the list.
				this.myDocs = this.myDocs.Substring(1);
			}
			this.cmbExportLocation.Items.Add(this.myDocs);
			// Only each card's directory Name is listed, and Next uses that name as the target
			// folder exactly as it appears.
			DirectoryInfo[] cards = FileSystem.GetStorageCards();
			if(cards != null) {
				for(int i = 0; i < cards.Length; ++i) {
					this.cmbExportLocation.Items.Add(cards[i].Name);
				}
			}
			// Index 1 is the personal folder, which is always added, so it is the default target.
			this.cmbExportLocation.SelectedIndex = 1;
			Cursor.Current = Cursors.Default;
		}
		#endregion

		#region OnPaint
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawIcon(this.icon, 8, 4);
			base.OnPaint (e);
		}
		#endregion

		#region OnKeyDown
		/// <summary>
		/// Base handling runs first. Left closes the form, Right and Enter export, and Up and Down
		/// are swallowed.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			switch(e.KeyCode)
			{
				case Keys.Left: this.Finish(); break;
				case Keys.Right: this.Next(); break;
				case Keys.Enter:
					this.Next();
					break;
				case Keys.Up:
				case Keys.Down:
					break;
			}
		}
		#endregion

		#region Finish_Click, Next_Click
		private void Finish_Click(object sender, EventArgs e)
		{
			this.Finish();
		}

		private void Next_Click(object sender, EventArgs e)
		{
			this.Next();
		}
		#endregion

		#region Finish, Next
		private void Finish()
		{
			this.Close();
		}

		/// <summary>
		/// Builds the target path from the selected folder and the shown file name, then writes the
		/// header and rows, closing the writer in every case.
		/// </summary>
		private void Next()
		{
			this.lblProgress.Visible = true;
			this.progressBar.Visible = true;

			Record[] trips = this.mainForm.Database.Records;

			string file = (this.cmbExportLocation.SelectedIndex == 0) ?
				Global.ProgramLocation : (string)this.cmbExportLocation.SelectedItem;
            // The personal folder was listed without its leading '\' (see ExportForm_Load), so it
            // is restored here, where it had one, before building the path.
            if (file == this.myDocs && Util.FileSystem.GetPersonalFolder().StartsWith("\\"))
            {
                file = "\\" + file;
            }
			
			file = Path.Combine(file, this.lblExportFile.Text);

			StreamWriter stream = null;
			try
			{
				if(File.Exists(file))
				{
					File.Delete(file);
				}

				stream = new StreamWriter(file, false, Encoding.Default);
				if(Global.IsGerman)
					stream.WriteLine("Datum Abfahrt;Uhrzeit Abfahrt;Kilometerstand Abfahrt;Von;Datum Ankunft;Uhrzeit Ankunft;Kilometerstand Ankunft;Nach;Gefahrene km;Zwischenziele;Bemerkung");
				else
					stream.WriteLine("Date departure;Time departure;Mileage departure;Origin;Date arrival;Time arrival;Mileage arrival;Destination;Total mileage;Route;Notes");
				// Value is set to the 0-based row index, so the maximum is the last index;
				// Math.Max keeps it at 0 for an empty database.
				this.progressBar.Maximum = Math.Max(trips.Length - 1, 0);

				// If not registered, we only export the first (i.e., free) 5 items from the database.
				int total = Global.Registered ? trips.Length : Math.Min(trips.Length, 5);
				for(int i = 0; i < total; i++)
				{
					Record trip = trips[i];

					Location origin = this.mainForm.Database.GetLocation(trip.OriginId);
					Location destination = this.mainForm.Database.GetLocation(trip.DestinationId);

					string via = null;
					
					// Via returns the IDs of the trip's intermediate stops, or null. With null or
					// an empty array, via stays null, and CsvField passes null through, so the
					// column is written empty.
					int[] viaList = this.mainForm.Database.Via(trip.ID);
					if(viaList != null)
					{
						Location viaLoc = null;
						// Stops whose IDs resolve to "A", nothing, and "B" give "A, ?, B, ", which
						// is then trimmed to "A, ?, B".
						for(int j = 0; j < viaList.Length; ++j)
						{
							viaLoc = this.mainForm.Database.GetLocation(viaList[j]);
							if(viaLoc != null)
							{
								via += viaLoc.Name + ", ";
							}
							else
							{
								via += "?, ";
							}
						}
						// Remove trailing ", " from string
						if(via != null && via.Length >= 2)
						{
							via = via.Substring(0, via.Length - 2);
						}
					}

					// Field order must match the header row above. Names and notes are quoted where
					// needed (see CsvField), so a ';' inside them adds no columns.
					stream.WriteLine(
						trip.DateStart.ToShortDateString()      + ";" +
						trip.DateStart.ToShortTimeString()      + ";" +
						trip.KmStart                            + ";" +
						CsvField((origin != null) ? origin.Name : "?")        + ";" +
						trip.DateEnd.ToShortDateString()        + ";" +
						trip.DateEnd.ToShortTimeString()        + ";" +
						trip.KmEnd                              + ";" +
						CsvField((destination != null) ? destination.Name : "?")+ ";" +
						(trip.KmEnd - trip.KmStart)             + ";" +
						CsvField(via)                           + ";" +
						CsvField(trip.Notes));

					// On the third of five rows, Value becomes 2 and the label reads "3/5". Update
					// repaints now, because this loop holds up normal painting until the export
					// ends.
					this.progressBar.Value = i;
					this.lblProgress.Text = (i+1) + "/" + total;
					this.Update();
				}
				this.lblProgress.Text = Global.IsGerman ? "Fertig (" + total + " Einträge exportiert)" :
				"Done (" + total + " trips exported)";
			}
			catch(Exception ex)
			{
				// The message stays visible in the progress label, while Global.HandleError gets
				// the exception itself.
				this.lblProgress.Text = ex.Message;
				Global.HandleError(this, ex);
			}
			finally
			{
				if(stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// A text that holds a ';', a quote or a line break is put in quotes, its quotes doubled,
		/// so that it stays one field.
		/// </summary>
		private static string CsvField(string text)
		{
			// Null and text without special characters are returned unchanged. For example, a;"b"
			// becomes "a;""b""" so that it stays one field.
			if(text == null || text.IndexOfAny(new char[] { ';', '"', '\r', '\n' }) < 0)
				return text;
			return "\"" + text.Replace("\"", "\"\"") + "\"";
		}
		#endregion
	}
}
