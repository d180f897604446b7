using System;
using System.IO;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// The program's settings, kept as name=value lines in one file: read when the program starts
	/// and written again whenever a value changes.
	/// </summary>
	public class Settings
	{
		private string file;
		private string dbPath = Global.ProgramLocation;
		private int defaultLocation = -1;

		public Settings(string file)
		{
			this.file = file;
			if (!File.Exists(file))
				return;

			StreamReader reader = new StreamReader(file);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				int i = line.IndexOf('=');
				if (i < 0)
					continue;
				string name = line.Substring(0, i);
				string value = line.Substring(i + 1);
				if (name == "DbPath")
					dbPath = value;
				else if (name == "DefaultLocation")
					defaultLocation = Int32.Parse(value);
			}
			reader.Close();
		}

		/// <summary>
		/// The database's folder; by default the program folder.
		/// </summary>
		public string DbPath
		{
			get { return dbPath; }
			set
			{
				dbPath = value;
				Save();
			}
		}

		/// <summary>
		/// The home location's ID, -1 for none.
		/// </summary>
		public int DefaultLocation
		{
			get { return defaultLocation; }
			set
			{
				defaultLocation = value;
				Save();
			}
		}

		private void Save()
		{
			StreamWriter writer = new StreamWriter(file, false);
			writer.WriteLine("DbPath=" + dbPath);
			writer.WriteLine("DefaultLocation=" + defaultLocation);
			writer.Close();
		}
	}
}
