/*
 * Mirrors the Win32 MSG layout, with its point split into pt_x and pt_y.
 */
using System;

namespace Pocket_Logbook.Util
{
	internal struct MSG
	{
		public IntPtr hwnd;
		public int message;
		public IntPtr wParam;
		public IntPtr lParam;
		public int time;
		public int pt_x;
		public int pt_y;
	}
}
