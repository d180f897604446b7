/*
 * Shows the stored trips in an owner-drawn EntryListCtrl and lets the user move through them, open
 * one for editing or go back. The constructor puts the list control exactly where the designer
 * label lblEntries was, then adds the back action. It adds the edit action only when records
 * exist. Arrow keys, Enter, label clicks and list taps all lead to Finish, which closes the form,
 * or Next, which opens NewEntry1Form for the selected record.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

namespace Pocket_Logbook 
{
	/// <summary>
	/// Lists the recorded trips.
	/// </summary>
	public class EntriesForm : System.Windows.Forms.Form
	{
		#region Construction

		public EntriesForm(MainForm mainForm)
		{
			// EntriesForm_Load resets the cursor to the default, so the wait cursor covers control
			// creation and icon loading.
			Cursor.Current = Cursors.WaitCursor;
			InitializeComponent();

			this.mainForm = mainForm;
			formBase = new FormBase(this);

			// add entry list
			entries = new EntryListCtrl(this.mainForm.Database);
			// The list takes over the exact bounds of lblEntries, and the label is removed so it
			// does not sit under the list.
			entries.Left = lblEntries.Left;
			entries.Top = lblEntries.Top;
			entries.Width = lblEntries.Width;
			entries.Height = lblEntries.Height;
			Controls.Remove(lblEntries);
			Controls.Add(entries);
			entries.Click += new EventHandler(entries_Click);

			icon = formBase.LoadIcon(@"report.ico");

			// additional control initialization
			this.lblNext.Visible = false;
			
			if (Util.Global.IsGerman) 
			{
				formBase.AddIconLabel(lblFinish, "Zurück", formBase.LoadIcon(@"back.ico"), true, new EventHandler(Finish_Click));

				// The edit action is offered only when there is at least one trip; otherwise
				// lblNext stays hidden as set above.
				if (mainForm.Database.Records != null && mainForm.Database.Records.Length > 0) 
				{
					formBase.AddIconLabel(lblNext, "Bearbeiten", formBase.LoadIcon(@"next.ico"), false, new EventHandler(Next_Click));
				}
			} 
			else 
			{
				formBase.AddIconLabel(lblFinish, "Back", formBase.LoadIcon(@"back.ico"), true, new EventHandler(Finish_Click));

				if (mainForm.Database.Records != null && mainForm.Database.Records.Length > 0) 
				{
					formBase.AddIconLabel(lblNext, "Edit", formBase.LoadIcon(@"next.ico"), false, new EventHandler(Next_Click));
				}
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (disposing && icon != null)
				icon.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EntriesForm));
			this.lblNext = new System.Windows.Forms.Label();
			this.lblEntries = new System.Windows.Forms.Label();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.menu = new System.Windows.Forms.MainMenu();
			this.lblFinish = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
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
			// lblEntries
			// 
			this.lblEntries.Enabled = ((bool)(resources.GetObject("lblEntries.Enabled")));
			this.lblEntries.Font = ((System.Drawing.Font)(resources.GetObject("lblEntries.Font")));
			this.lblEntries.Location = ((System.Drawing.Point)(resources.GetObject("lblEntries.Location")));
			this.lblEntries.Size = ((System.Drawing.Size)(resources.GetObject("lblEntries.Size")));
			this.lblEntries.Text = resources.GetString("lblEntries.Text");
			this.lblEntries.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblEntries.TextAlign")));
			this.lblEntries.Visible = ((bool)(resources.GetObject("lblEntries.Visible")));
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label4);
			this.panel2.Enabled = ((bool)(resources.GetObject("panel2.Enabled")));
			this.panel2.Location = ((System.Drawing.Point)(resources.GetObject("panel2.Location")));
			this.panel2.Size = ((System.Drawing.Size)(resources.GetObject("panel2.Size")));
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
			// label2
			// 
			this.label2.Enabled = ((bool)(resources.GetObject("label2.Enabled")));
			this.label2.Font = ((System.Drawing.Font)(resources.GetObject("label2.Font")));
			this.label2.Location = ((System.Drawing.Point)(resources.GetObject("label2.Location")));
			this.label2.Size = ((System.Drawing.Size)(resources.GetObject("label2.Size")));
			this.label2.Text = resources.GetString("label2.Text");
			this.label2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.TextAlign")));
			this.label2.Visible = ((bool)(resources.GetObject("label2.Visible")));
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
			// EntriesForm
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblNext);
			this.Controls.Add(this.lblEntries);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblFinish);
			this.Controls.Add(this.label2);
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
			this.Load += new System.EventHandler(this.EntriesForm_Load);

		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Executed when the form is loaded
		/// </summary>
		private void EntriesForm_Load(object sender, System.EventArgs e)
		{
			this.Text = "LandetiaLog";
			// Selecting the newest trip here lets Enter or Right edit it at once; on an empty
			// database the list's setter ignores 0.
			entries.SelectedItem = 0;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Draws the icon of the form
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawIcon(icon, 8, 4);
			base.OnPaint (e);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			switch (e.KeyCode)
			{
				case Keys.Up:
				{
					// The list ignores out-of-range steps. Up on the first row asks for -1 and
					// Down on the last asks for Length, and the setter drops both, so the
					// selection stays put.
					entries.SelectedItem -= 1;
					break;
				}
				case Keys.Down:
				{
					entries.SelectedItem += 1;
					break;
				}
				case Keys.Left:
				{
					Finish();
					break;
				}
				case Keys.Right:
				case Keys.Enter:
				{
					Next();
					break;
				}
			}
		}

		/// <summary>
		/// Executed when the 'back' label is clicked
		/// </summary>
		private void Finish_Click(object sender, System.EventArgs e)
		{
			Finish();
		}

		/// <summary>
		/// Executed when the 'edit' label is clicked
		/// </summary>
		private void Next_Click(object sender, System.EventArgs e)
		{
			Next();
		}

		/// <summary>
		/// Goes back one page
		/// </summary>
		private void Finish()
		{
			Close();
		}

		/// <summary>
		/// Goes to the edit page to edit an entry
		/// </summary>
		private void Next()
		{
			Text = null;

			Record record = entries.SelectedRecord;

			// Nothing is selected, for example after a tap below the rows or when the list is
			// empty, so there is nothing to edit.
			if (record == null)
				return;
			
			Form entryForm = new NewEntry1Form(mainForm, record);
			Dialogs.ShowDialog(entryForm, this);
		}
		#endregion

		private void entries_Click(object sender, System.EventArgs e)
		{
			// The list's OnMouseDown has already updated the selection before Click; -1 means the
			// tap missed every row.
			if (entries.SelectedItem != -1) 
				Next();
		}

		#region Member Fields

		private MainForm mainForm;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.Label lblFinish;
		private System.Windows.Forms.Label lblNext;
		private System.Windows.Forms.Label lblEntries;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private EntryListCtrl entries;
		private FormBase formBase;
		private Icon icon;
		#endregion
	}
}
