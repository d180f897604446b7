/*
 * Routes five hardware application keys to a window found by its title and later detaches them, so
 * key presses reach that window. Grab and Release are meant to be called as a pair.
 */
using System;
using System.Runtime.InteropServices;

namespace Pocket_Logbook
{
	public class Hotkeys
	{
		public const int Calendar = 0x00C1; // 193
		public const int Contacts = 0x00C2; // 194
		public const int Tasks    = 0x00C3; // 195
		public const int Notes    = 0x00C4; // 196
		public const int Recorder = 0x00C5; // 197

		// To redirect keyboard input, we need to find the window we want to handle the input.
		// In our case, we determine the window title with FindWindow().
		[DllImport("aygshell.dll", SetLastError = true)]
		private static extern bool SHSetAppKeyWndAssoc(int bvk, IntPtr hwnd);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern IntPtr FindWindow(string strClassName, string strWindowName);

		/// <summary>
		/// Only static members, so no instances are created.
		/// </summary>
		private Hotkeys()
		{
		}

		public static void Grab(string windowName)
		{
			try
			{
				// A window is looked up by title only; if none matches, the handle is zero and the
				// keys are bound to it as is. Any exception from the native calls is ignored.
				IntPtr hwnd = FindWindow(null, windowName);
				SHSetAppKeyWndAssoc(Calendar, hwnd);
				SHSetAppKeyWndAssoc(Contacts, hwnd);
				SHSetAppKeyWndAssoc(Tasks,    hwnd);
				SHSetAppKeyWndAssoc(Notes,    hwnd);
				SHSetAppKeyWndAssoc(Recorder, hwnd);
			}
			catch(Exception)
			{
			}
		}

		public static void Release()
		{
			try
			{
				// A zero handle is what Release passes for every key Grab assigned.
				SHSetAppKeyWndAssoc(Calendar, IntPtr.Zero);
				SHSetAppKeyWndAssoc(Contacts, IntPtr.Zero);
				SHSetAppKeyWndAssoc(Tasks,    IntPtr.Zero);
				SHSetAppKeyWndAssoc(Notes,    IntPtr.Zero);
				SHSetAppKeyWndAssoc(Recorder, IntPtr.Zero);
			}
			catch(Exception)
			{
			}
		}
	}
}
