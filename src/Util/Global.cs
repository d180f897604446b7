using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// What every screen shares: the UI language, the settings, the licence flag and the error
	/// log.
	/// </summary>
	public class Global
	{
		public static bool IsGerman = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de";

		/// <summary>
		/// The licence flag: without it only the first five trips are exported. Nothing in the
		/// program sets it.
		/// </summary>
		public static bool Registered = false;

		/// <summary>
		/// The running program's folder; the settings file and the log are kept there.
		/// </summary>
		public static string ProgramLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

		public static Settings Settings = new Settings(Path.Combine(ProgramLocation, "settings.txt"));

		private Global()
		{
		}

		/// <summary>
		/// Shows the error and logs it.
		/// </summary>
		public static void HandleError(object sender, Exception e)
		{
			Log(sender.GetType().Name + ": " + e);
			MessageBox.Show(e.Message, IsGerman ? "Fehler" : "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Appends one dated line to the log file.
		/// </summary>
		public static void Log(string text)
		{
			StreamWriter writer = File.AppendText(Path.Combine(ProgramLocation, "log.txt"));
			writer.WriteLine(DateTime.Now + " " + text);
			writer.Close();
		}
	}
}
