using System;
using System.Windows.Forms;

namespace Library
{
	/// <summary>
	/// The message pump of a pop-up that waits for its own result.
	/// </summary>
	public static class PopupWait
	{
		/// <summary>
		/// Processes the pending window messages (input, paint, timers) and returns after a short
		/// rest, so a caller that loops on it does not keep a core busy while nothing happens.
		/// </summary>
		public static void DoPump(Form f)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(10);
		}
	}
}
