using System;
using System.Runtime.InteropServices;

namespace Library
{
	/// <summary>
	/// The user32 calls that the forms make.
	/// </summary>
	public static class WinAPI
	{
		/// <summary>
		/// Sets the show state of a window, here without activating it.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
	}
}
