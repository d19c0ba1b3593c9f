using System;
using System.Globalization;
using System.Windows.Forms;
using Library;

namespace Example
{
	/// <summary>
	/// A text box holding a date and a button that picks it with the pop-up calendar.
	/// </summary>
	public class FormExample : Form
	{
		//[vars]
		private TextBox date_box;
		private Button pick_button;

		public FormExample()
		{
			Text = "Pop-up calendar";
			ClientSize = new System.Drawing.Size(260,120);
			date_box = new TextBox();
			date_box.SetBounds(12,12,140,24);
			date_box.Text = DateTime.Today.ToString("d");
			pick_button = new Button();
			pick_button.SetBounds(160,11,80,26);
			pick_button.Text = "Pick...";
			pick_button.Click += new EventHandler(this.PickButton_Click);
			Controls.Add(date_box);
			Controls.Add(pick_button);
		}

		/// <summary>
		/// Opens the calendar just below the text box, on its date, within a year of today.
		/// </summary>
		private void PickButton_Click(object sender, EventArgs e)
		{
			DateTime value;
			if (!DateTime.TryParse(date_box.Text,out value)) value = DateTime.Today;
			System.Drawing.Point below = date_box.PointToScreen(new System.Drawing.Point(0,date_box.Height));
			DialogResult result = new PopupCalendar(this).User(below.X,below.Y,CultureInfo.CurrentCulture.DateTimeFormat,String.Empty,DateTime.Today.AddYears(-1),DateTime.Today.AddYears(1),ref value);
			if (result == DialogResult.OK) date_box.Text = value.ToString("d");
		}

		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new FormExample());
		}
	}
}
