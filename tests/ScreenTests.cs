/*
 * Drives the program's forms and list controls the way a user would, reaching their private fields
 * and handlers through TestFolder's reflection helpers. Each test builds a MainForm or a Database
 * inside a fresh TestFolder, acts on controls, then reads the database or the settings file back
 * to check what was stored. Confirmation boxes are answered through TestFolder.Confirm, and lists
 * are painted to a bitmap so that their rows and scroll bar get worked out.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;
using Xunit;
using Record = Pocket_Logbook.Data.Record;

namespace Pocket_Logbook.Tests
{
	public class ScreenTests
	{
		[Fact]
		public void TheFirstStartCreatesTheDatabaseAndTheNextFindsItsTrips()
		{
			using (TestFolder folder = new TestFolder())
			{
				// The folder starts empty, so the database file must be created there by the first
				// MainForm.
				MainForm main = new MainForm();
				Assert.True(File.Exists(Path.Combine(folder.Path, Database.DB_FILE)));
				Record trip = TestFolder.Trip(main.Database, 1, 2);
				TestFolder.Place(main.Database, "Home", false);
				// The first form is closed through its OnClosed handler before a second form opens
				// the same folder.
				TestFolder.Call(main, "OnClosed", EventArgs.Empty);

				MainForm again = new MainForm();
				Assert.Equal(trip.ID, again.Database.Records.Single().ID);
				// DateEnd is compared as well, so dates must survive being written to the file and
				// read back.
				Assert.Equal(trip.DateEnd, again.Database.Records.Single().DateEnd);
				Assert.Equal("Home", again.Database.Locations.Single().Name);
			}
		}

		[Fact]
		public void MovingTheDatabaseTakesItsTripsAlongAndKeepsAFolderThatHasOne()
		{
			using (TestFolder folder = new TestFolder())
			{
				MainForm main = new MainForm();
				Record trip = TestFolder.Trip(main.Database, 1, 2);
				string card = folder.Sub("card");
				// After the move the old folder holds no database file, yet the same trip is still
				// read.
				main.Database.MoveTo(card);
				Assert.False(File.Exists(Path.Combine(folder.Path, Database.DB_FILE)));
				Assert.Equal(trip.ID, main.Database.Records.Single().ID);
				TestFolder.Call(main, "OnClosed", EventArgs.Empty);

				// Settings are reloaded from the file, so the new MainForm must find the moved
				// database through what was saved there.
				Global.Settings = new Settings(folder.SettingsFile);
				MainForm again = new MainForm();
				Assert.Equal(trip.ID, again.Database.Records.Single().ID);

				string other = folder.Sub("other");
				Database there = new Database(other);
				TestFolder.Trip(there, 5, 6);
				TestFolder.Trip(there, 6, 7);
				there.Close();
				// The target already holds a database with two trips; the move keeps those rather
				// than the moved one and removes the file it left behind.
				again.Database.MoveTo(other);
				Assert.Equal(2, again.Database.Records.Length);
				Assert.False(File.Exists(Path.Combine(card, Database.DB_FILE)));
			}
		}

		[Fact]
		public void TheEditorSavesANewTripWithItsTickedStopsAndChangesASavedOne()
		{
			using (TestFolder folder = new TestFolder())
			{
				MainForm main = new MainForm();
				Database db = main.Database;
				Location home = TestFolder.Place(db, "Home", false);
				Location office = TestFolder.Place(db, "Office", true);
				Location shop = TestFolder.Place(db, "Shop", true);
				// With Home as the default location, the new trip is expected to start from Home.
				Global.Settings.DefaultLocation = home.ID;

				Record record = new Record();
				record.DateStart = record.DateEnd = new DateTime(2024, 5, 2, 7, 50, 0);
				// Start and end are both 7:50, and the saved start is expected to be 7:45.
				NewEntry1Form form = new NewEntry1Form(main, record);
				TestFolder.Field<TextBox>(form, "txtKmStart").Text = "1000";
				TestFolder.Field<TextBox>(form, "txtKmEnd").Text = "1042";
				TestFolder.Field<TimePicker>(form, "tpEnd").Hour = 9;
				// Rows follow name order, so row 2 is Shop; unticking it leaves Office, the other
				// default-route location, as the only stop.
				TestFolder.Field<ListView>(form, "lvVia").Items[2].Checked = false;
				TestFolder.Call(form, "Next");

				Record saved = db.ReadRecords().Single();
				Assert.Equal(record.ID, saved.ID);
				Assert.Equal(new DateTime(2024, 5, 2, 7, 45, 0), saved.DateStart);
				// The end keeps the trip's date, takes hour 9 from the picker and minute 45, and
				// the distance is 1042 minus 1000.
				Assert.Equal(new DateTime(2024, 5, 2, 9, 45, 0), saved.DateEnd);
				Assert.Equal(42, saved.KmEnd - saved.KmStart);
				Assert.Equal(home.ID, saved.OriginId);
				Assert.Equal(new[] { office.ID }, db.Via(saved.ID));

				NewEntry1Form edit = new NewEntry1Form(main, saved);
				// Opening the saved trip fills the fields back from it.
				Assert.Equal("1042", TestFolder.Field<TextBox>(edit, "txtKmEnd").Text);
				// Index 2 of the destination list is expected to be Shop.
				TestFolder.Field<ComboBox>(edit, "cmbDestination").SelectedIndex = 2;
				TestFolder.Field<ListView>(edit, "lvVia").Items[0].Checked = true;
				TestFolder.Call(edit, "Next");

				Assert.Equal(shop.ID, db.ReadRecords().Single().DestinationId);
				// The stops are replaced in row order, with Home now ticked ahead of Office.
				Assert.Equal(new[] { home.ID, office.ID }, db.Via(saved.ID));
			}
		}

		[Fact]
		public void TheLocationsScreenAddsAndRenamesAndKeepsTheHomeFlag()
		{
			using (TestFolder folder = new TestFolder())
			{
				MainForm main = new MainForm();
				LocationsForm form = new LocationsForm(main);
				TextBox name = TestFolder.Field<TextBox>(form, "txtName");
				CheckBox home = TestFolder.Field<CheckBox>(form, "chkHome");
				name.Text = "Offise";
				home.Checked = true;
				TestFolder.Field<CheckBox>(form, "chkDefaultRoute").Checked = true;
				// Next adds the location; the ticked chkHome stores its ID as the default
				// location, read here through a fresh Settings on the file.
				TestFolder.Call(form, "Next");

				Location office = main.Database.Locations.Single();
				Assert.True(office.DefaultRoute);
				Assert.Equal(office.ID, new Settings(folder.SettingsFile).DefaultLocation);

				// Clicking the list loads the saved location back into the fields, so the
				// following Next renames it instead of adding another.
				TestFolder.Call(form, "locations_Click", form, EventArgs.Empty);
				Assert.Equal("Offise", name.Text);
				Assert.True(home.Checked);
				name.Text = "Office";
				home.Checked = false;
				TestFolder.Call(form, "Next");

				Location renamed = main.Database.ReadLocations().Single();
				Assert.Equal(new object[] { office.ID, "Office", true }, new object[] { renamed.ID, renamed.Name, renamed.DefaultRoute });
				// Clearing chkHome resets the stored default location to -1, while the
				// default-route flag stays set.
				Assert.Equal(-1, new Settings(folder.SettingsFile).DefaultLocation);
			}
		}

		[Fact]
		public void ListsPaintEmptyAndShowTheirScrollBarOnceTooShort()
		{
			using (TestFolder folder = new TestFolder())
			{
				MainForm main = new MainForm();
				// Both lists first paint with nothing to show, which must not fail.
				Control[] lists = { new EntryListCtrl(main.Database), new LocationListCtrl(main.Database, null, null) };
				foreach (Control list in lists)
				{
					list.Size = new Size(200, 100);
					TestFolder.Paint(list);
				}

				TestFolder.Trip(main.Database, 1, 2);
				TestFolder.Trip(main.Database, 2, 3);
				// The main form's own list is checked too, now showing the two trips just added.
				lists = new Control[] { new EntryListCtrl(main.Database), TestFolder.Field<IconListCtrl>(main, "list") };
				foreach (Control list in lists)
				{
					list.Size = new Size(200, 300);
					TestFolder.Paint(list);
					Assert.False(TestFolder.Field<VScrollBar>(list, "m_scrollBar").Enabled);
					// At 300 pixels both trips fit and the scroll bar stays disabled; at 40 they
					// no longer fit and it becomes enabled.
					list.Height = 40;
					TestFolder.Paint(list);
					Assert.True(TestFolder.Field<VScrollBar>(list, "m_scrollBar").Enabled);
				}
			}
		}

		[Fact]
		public void DeletingTheLastLocationSelectsTheRowAbove()
		{
			using (TestFolder folder = new TestFolder())
			{
				Database db = new Database(folder.Path);
				TestFolder.Place(db, "A", false);
				TestFolder.Place(db, "B", false);
				LocationListCtrl places = new LocationListCtrl(db, null, null);
				places.Size = new Size(200, 25);
				TestFolder.Paint(places);
				places.SelectedItem = 2;
				// Deleting the row set to 2 must move the selection to A above it; deleting A as
				// well then leaves selection 0 and no locations.
				TestFolder.Confirm(delegate { TestFolder.Call(places, "del_Click", places, EventArgs.Empty); });
				TestFolder.Paint(places);
				Assert.Equal("A", places.SelectedLocation.Name);
				TestFolder.Confirm(delegate { TestFolder.Call(places, "del_Click", places, EventArgs.Empty); });
				TestFolder.Paint(places);
				Assert.Equal(0, places.SelectedItem);
				Assert.Empty(db.Locations);
			}
		}

		[Fact]
		public void TheTripsListShowsTheNewestFirstAndDeletesTheChosenTrip()
		{
			using (TestFolder folder = new TestFolder())
			{
				Database db = new Database(folder.Path);
				Record oldest = TestFolder.Trip(db, 0, 1);
				Record middle = TestFolder.Trip(db, 1, 2);
				Record newest = TestFolder.Trip(db, 2, 3);

				EntryListCtrl list = new EntryListCtrl(db);
				// No trip is selected until SelectedItem is set, and row 0 holds the newest trip.
				Assert.Null(list.SelectedRecord);
				list.SelectedItem = 0;
				Assert.Equal(newest.ID, list.SelectedRecord.ID);
				list.SelectedItem = 2;
				// After row 2, setting row 3, past the last row, still leaves the oldest trip
				// selected.
				list.SelectedItem = 3;
				Assert.Equal(oldest.ID, list.SelectedRecord.ID);

				list.Size = new Size(200, 40);
				TestFolder.Paint(list);
				list.SelectedItem = 0;
				// Deleting the newest trip selects the next one, and at 40 pixels the two trips
				// left give the scroll bar a maximum of 1.
				TestFolder.Confirm(delegate { TestFolder.Call(list, "del_Click", list, EventArgs.Empty); });
				TestFolder.Paint(list);
				Assert.Equal(middle.ID, list.SelectedRecord.ID);
				Assert.Equal(1, TestFolder.Field<VScrollBar>(list, "m_scrollBar").Maximum);

				// Scrolled by one row, a delete that leaves trips that all fit starts the list at
				// the newest trip again.
				Record newer = TestFolder.Trip(db, 3, 4);
				list.Size = new Size(200, 70);
				TestFolder.Paint(list);
				TestFolder.Field<VScrollBar>(list, "m_scrollBar").Value = 1;
				list.SelectedItem = 1;
				TestFolder.Confirm(delegate { TestFolder.Call(list, "del_Click", list, EventArgs.Empty); });
				TestFolder.Paint(list);
				// A press near the top left hits the first row, which holds the newest trip only
				// if the list went back to the top.
				TestFolder.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
				Assert.Equal(newer.ID, list.SelectedRecord.ID);
			}
		}

		[Fact]
		public void ExportWritesTheFirstFiveTripsUnlessRegistered()
		{
			using (TestFolder folder = new TestFolder())
			{
				MainForm main = new MainForm();
				Database db = main.Database;
				Location a = TestFolder.Place(db, "A", false);
				Location b = TestFolder.Place(db, "B", false);
				// The first trip runs from 100 to 130 km with stops A and B; five trips without
				// stops follow, six in all.
				TestFolder.Trip(db, 100, 130, a.ID, b.ID);
				for (int i = 1; i < 6; i++)
					TestFolder.Trip(db, i, i);

				ExportForm form = new ExportForm(main);
				TestFolder.Call(form, "ExportForm_Load", form, EventArgs.Empty);
				TestFolder.Field<ComboBox>(form, "cmbExportLocation").SelectedIndex = 0;
				// Next writes the file into the program folder, and lblExportFile shows its name.
				TestFolder.Call(form, "Next");

				string file = Path.Combine(folder.Path, TestFolder.Field<Label>(form, "lblExportFile").Text);
				string[] lines = File.ReadAllLines(file);
				// Unregistered, six lines are five trips and one leading line, so lines[1] is the
				// first trip.
				Assert.Equal(6, lines.Length);
				string[] fields = lines[1].Split(';');
				// The first trip's fields hold its start and end km, the distance of 30 and the
				// stop names joined with a comma and space.
				Assert.Equal(new[] { "100", "?", "130", "?", "30", "A, B", "" }, new[] { fields[2], fields[3], fields[6], fields[7], fields[8], fields[9], fields[10] });
				// A trip without stops leaves that field empty.
				Assert.Equal("", lines[2].Split(';')[9]);

				// Once registered, all six trips are written.
				Global.Registered = true;
				TestFolder.Call(form, "Next");
				Assert.Equal(7, File.ReadAllLines(file).Length);
			}
		}

		/// <summary>
		/// A TimePicker sized and painted once, so that taps land on the same parts of the control
		/// each time.
		/// </summary>
		private class Picker : TimePicker
		{
			public Picker()
			{
				Size = new Size(74, 20);
				using (Bitmap bitmap = new Bitmap(74, 20))
				using (Graphics g = Graphics.FromImage(bitmap))
					OnPaint(new PaintEventArgs(g, ClientRectangle));
			}

			public void Tap(int x)
			{
				// A tap is a press and a release at the same x.
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, 10, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, 10, 0));
			}

			public string Time
			{
				// Hour and minute joined without padding, such as 0:15.
				get { return Hour + ":" + Minute; }
			}
		}

		[Fact]
		public void TheTimePickerStepsAQuarterHourAcrossHoursAndMidnight()
		{
			Picker picker = new Picker();
			picker.Hour = 23;
			// Minute 53 is expected to move up to the next full hour, which past 23 wraps to 0:0.
			picker.Minute = 53;
			Assert.Equal("0:0", picker.Time);

			// A tap at x 66 steps back a quarter hour across midnight, one at 50 steps forward,
			// and one at 10 changes nothing.
			picker.Tap(66);
			Assert.Equal("23:45", picker.Time);
			picker.Tap(50);
			Assert.Equal("0:0", picker.Time);
			picker.Tap(50);
			Assert.Equal("0:15", picker.Time);
			picker.Tap(10);
			Assert.Equal("0:15", picker.Time);
		}
	}
}
