/*
 * Gives each test a fresh temporary folder as the program folder, resets the static Global
 * settings and registration to match, and deletes the folder on dispose. Its static helpers create
 * trips and locations, reach private fields and methods by reflection, answer confirmation boxes
 * and paint controls to a bitmap. Because Global is shared by all tests, the assembly attribute
 * keeps them from running in parallel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Pocket_Logbook;
using Pocket_Logbook.Data;
using Pocket_Logbook.Util;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pocket_Logbook.Tests
{
	/// <summary>
	/// A temporary folder that stands for the program folder: the settings, the database and the
	/// exports go there.
	/// </summary>
	public class TestFolder : IDisposable
	{
		public readonly string Path;

		public TestFolder()
		{
			// A new GUID as the name keeps each test's folder apart.
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(Path);
			Global.ProgramLocation = Path;
			Global.Settings = new Settings(SettingsFile);
			Global.Registered = false;
		}

		public string SettingsFile
		{
			get { return System.IO.Path.Combine(Path, "settings.txt"); }
		}

		public string Sub(string name)
		{
			string sub = System.IO.Path.Combine(Path, name);
			Directory.CreateDirectory(sub);
			return sub;
		}

		public static Record Trip(Database db, int kmStart, int kmEnd, params int[] via)
		{
			Record record = new Record();
			record.DateStart = new DateTime(2024, 3, 1, 8, 0, 0);
			record.DateEnd = new DateTime(2024, 3, 1, 9, 30, 0);
			record.KmStart = kmStart;
			record.KmEnd = kmEnd;
			db.NewRecord(ref record, via);
			return record;
		}

		public static Location Place(Database db, string name, bool defaultRoute)
		{
			Location location = new Location(0, name);
			location.DefaultRoute = defaultRoute;
			db.NewLocation(ref location);
			return location;
		}

		public static T Field<T>(object target, string name)
		{
			// Only non-public instance fields are searched; a wrong name gives a null field and so
			// an exception.
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		public static void Call(object target, string name, params object[] args)
		{
			// The args must match the method's parameters; Next is called with none.
			target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
		}

		/// <summary>
		/// Runs a step that asks for confirmation and answers the box with OK.
		/// </summary>
		public static void Confirm(Action step)
		{
			// A Forms timer ticks on the message loop that the modal box runs while step waits, so
			// OK is clicked from inside that loop.
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				Button ok = null;
				foreach (Form box in Application.OpenForms)
					foreach (Control button in box.Controls)
						if (button is Button && button.Text == "OK")
							ok = (Button)button;
				if (ok != null)
					ok.PerformClick();
			};
			timer.Start();
			step();
			timer.Dispose();
		}

		public static void Paint(Control list)
		{
			// Drawing into a bitmap runs the control's painting, which works out its rows and
			// scroll bar.
			using (Bitmap bitmap = new Bitmap(list.Width, list.Height))
				list.DrawToBitmap(bitmap, new Rectangle(0, 0, list.Width, list.Height));
		}

		public void Dispose()
		{
			// Removes the folder along with everything the test wrote into it.
			Directory.Delete(Path, true);
		}
	}
}
