// Stand-in for src/WinAPI.cs under Mono, which has no user32: the same class, which shows the
// form that owns the handle through WinForms instead of calling ShowWindow.
using System;
using System.Windows.Forms;

namespace Library
{
	/// <summary>
	/// The user32 calls that the forms make, done through WinForms.
	/// </summary>
	public static class WinAPI
	{
		/// <summary>
		/// Shows the control that owns the handle. Returns whether it was visible before, as
		/// ShowWindow does.
		/// </summary>
		public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
		{
			//[vars]
			Control c = Control.FromHandle(hWnd);
			bool was_visible = c.Visible;
			//[show]
			c.Visible = true;
			return was_visible;
		}
	}
}
