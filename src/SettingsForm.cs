/*
 * Lists the folders the database can be kept in and moves the database file to the chosen one on
 * Save. The constructor fills the combo box and a parallel list of paths, so one index names the
 * same folder in both. Next reads the path at the selected index and passes it to the database's
 * MoveTo.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pocket_Logbook.Util;

namespace Pocket_Logbook
{
	/// <summary>
	/// Chooses the database's folder from those ExportForm offers: the program folder, the
	/// personal folder and each storage card. Saving moves the database file there.
	/// </summary>
	public class SettingsForm : Form
	{
		#region private vars
		private MainForm mainForm;
		private FormBase formBase;
		private Icon icon;
		private ArrayList folders = new ArrayList();
		#endregion

		public SettingsForm(MainForm mainForm)
		{
			Cursor.Current = Cursors.WaitCursor;
			InitializeComponent();

			this.mainForm = mainForm;
			this.formBase = new FormBase(this);
			this.icon = this.formBase.LoadIcon("settings.ico");

			if(Global.IsGerman) {
				this.formBase.AddIconLabel(this.lblFinish, "Zurück", this.formBase.LoadIcon("back.ico"), true, new EventHandler(this.Finish_Click));
				this.formBase.AddIconLabel(this.lblNext, "Speichern", this.formBase.LoadIcon("next.ico"), false, new EventHandler(this.Next_Click));
			} else {
				this.formBase.AddIconLabel(this.lblFinish, "Back", this.formBase.LoadIcon("back.ico"), true, new EventHandler(this.Finish_Click));
				this.formBase.AddIconLabel(this.lblNext, "Save", this.formBase.LoadIcon("next.ico"), false, new EventHandler(this.Next_Click));
			}

			// The list shows the same entries as ExportForm's; folders holds the path of each.
			this.cmbDbLocation.Items.Add(Global.IsGerman ? "Programmverzeichnis" : "Program directory");
			// The program folder is shown by a fixed name but stored as a path; the personal
			// folder is shown as its path, and each storage card is shown by its name and stored
			// by its full path.
			this.folders.Add(Global.ProgramLocation);
			string personal = FileSystem.GetPersonalFolder();
			this.cmbDbLocation.Items.Add(personal);
			this.folders.Add(personal);
			foreach(DirectoryInfo card in FileSystem.GetStorageCards()) {
				this.cmbDbLocation.Items.Add(card.Name);
				this.folders.Add(card.FullName);
			}
			// If the current database path is not one of these folders, IndexOf returns -1 and
			// nothing is selected, so Next returns without moving anything.
			this.cmbDbLocation.SelectedIndex = this.folders.IndexOf(Global.Settings.DbPath);
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblSubtitle = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbDbLocation = new System.Windows.Forms.ComboBox();
			this.lblFinish = new System.Windows.Forms.Label();
			this.lblNext = new System.Windows.Forms.Label();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(48, 4);
			this.lblTitle.Size = new System.Drawing.Size(188, 18);
			this.lblTitle.Text = Global.IsGerman ? "Einstellungen" : "Settings";
			// 
			// lblSubtitle
			// 
			this.lblSubtitle.Location = new System.Drawing.Point(48, 22);
			this.lblSubtitle.Size = new System.Drawing.Size(188, 16);
			this.lblSubtitle.Text = Global.IsGerman ? "Wo die Datenbank liegt" : "Where the database is kept";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(0, 42);
			this.panel1.Size = new System.Drawing.Size(240, 1);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 50);
			this.label1.Size = new System.Drawing.Size(232, 16);
			this.label1.Text = Global.IsGerman ? "Ordner der Datenbank:" : "Database folder:";
			// 
			// cmbDbLocation
			// 
			this.cmbDbLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDbLocation.Location = new System.Drawing.Point(4, 68);
			this.cmbDbLocation.Size = new System.Drawing.Size(232, 22);
			// 
			// lblFinish, lblNext
			// 
			this.lblFinish.Location = new System.Drawing.Point(4, 246);
			this.lblFinish.Size = new System.Drawing.Size(110, 18);
			this.lblNext.Location = new System.Drawing.Point(126, 246);
			this.lblNext.Size = new System.Drawing.Size(110, 18);
			// 
			// SettingsForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblSubtitle);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbDbLocation);
			this.Controls.Add(this.lblFinish);
			this.Controls.Add(this.lblNext);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Load += new System.EventHandler(this.SettingsForm_Load);
		}

		#region SettingsForm_Load
		private void SettingsForm_Load(object sender, System.EventArgs e)
		{
			this.Text = "LandetiaLog";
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

		#region Finish_Click, Next_Click
		private void Finish_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void Next_Click(object sender, EventArgs e)
		{
			this.Next();
		}
		#endregion

		#region Next
		/// <summary>
		/// Moves the database file to the chosen folder; MoveTo keeps the folder in the settings.
		/// </summary>
		private void Next()
		{
			// Any other index points into folders, because both lists were filled in the same
			// order.
			if(this.cmbDbLocation.SelectedIndex < 0)
				return;
			this.mainForm.Database.MoveTo((string)this.folders[this.cmbDbLocation.SelectedIndex]);
			// If MoveTo throws, Close is not reached and the form stays open.
			this.Close();
		}
		#endregion

		#region WinForms designer vars
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblSubtitle;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbDbLocation;
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.Label lblNext;
		#endregion
	}
}
