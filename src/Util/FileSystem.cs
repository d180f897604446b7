using System;
using System.Collections;
using System.IO;

namespace Pocket_Logbook.Util
{
	/// <summary>
	/// The folders that files can be written to besides the program folder.
	/// </summary>
	public class FileSystem
	{
		private FileSystem()
		{
		}

		public static string GetPersonalFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}

		/// <summary>
		/// Windows CE shows a storage card as a folder of the root with the Temporary attribute.
		/// </summary>
		public static DirectoryInfo[] GetStorageCards()
		{
			ArrayList cards = new ArrayList();
			DirectoryInfo root = new DirectoryInfo(Path.GetPathRoot(Global.ProgramLocation));
			foreach (DirectoryInfo dir in root.GetDirectories())
			{
				if ((dir.Attributes & FileAttributes.Temporary) == FileAttributes.Temporary)
					cards.Add(dir);
			}
			return (DirectoryInfo[])cards.ToArray(typeof(DirectoryInfo));
		}
	}
}
