using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Library
{
	/// <summary>
	/// Small borderless tip window that shows after a delay and hides after a while. Its text is
	/// markup with commands between tildes: ~Font,family,pixels,bold,italic,underline~ sets the font
	/// of what follows, ~XTab,x~ puts the next text x pixels from the left margin, and ~YTab,-1~
	/// starts a new line below what is drawn so far.
	/// </summary>
	public class TipPopup : Form
	{
		//[vars]
		private Timer t_timer;
		private int t_ticks;
		private int t_on;
		private int t_off;
		private int t_margin;
		private string t_markup;
		private List<string> t_texts;
		private List<Font> t_fonts;
		private List<Point> t_points;

		public TipPopup()
		{
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.FromKnownColor(KnownColor.Info);
			ForeColor = Color.FromKnownColor(KnownColor.InfoText);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			// A tick is 100 ms, so on = 10 shows the tip after a second.
			t_timer = new Timer();
			t_timer.Interval = 100;
			t_timer.Tick += new EventHandler(this.TipPopup_Tick);
			t_ticks = 0;
			t_on = 0;
			t_off = 0;
			t_margin = 4;
			t_markup = null;
			t_texts = new List<string>();
			t_fonts = new List<Font>();
			t_points = new List<Point>();
			this.Paint += new PaintEventHandler(this.TipPopup_Paint);
		}

		/// <summary>
		/// Never takes activation, so its owner keeps the keyboard and the mouse capture.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Lays out the markup and starts the timer: the tip shows at (x_pos, y_pos) after on
		/// ticks and hides after off ticks more. With restart the count starts again from zero
		/// and a tip that is up hides.
		/// </summary>
		public void DisplayTimer(bool restart, Form owner, string markup, int x_pos, int y_pos, int on, int off)
		{
			if (restart)
			{
				Hide();
				t_ticks = 0;
			}
			Owner = owner;
			t_on = on;
			t_off = off;
			// The calendar hands the same markup on every mouse move, so it is laid out once.
			if (markup != t_markup) Compose(markup);
			SetBounds(x_pos,y_pos,Width,Height);
			t_timer.Start();
		}

		public void DisplayOff()
		{
			t_timer.Stop();
			Hide();
		}

		//[functions]
		private void TipPopup_Tick(object sender, EventArgs e)
		{
			t_ticks++;
			if (t_ticks == t_on)
			{
				Show();
			}
			if (t_ticks >= t_on + t_off)
			{
				DisplayOff();
			}
		}

		/// <summary>
		/// Splits the markup into its commands and texts, places each text and sizes the window to
		/// them, border and margins included.
		/// </summary>
		private void Compose(string markup)
		{
			//[vars]
			string[] parts = markup.Split('~');
			Font font = Font;
			int x = t_margin;
			int y = t_margin;
			int right = t_margin;
			int bottom = t_margin;
			foreach (Font f in t_fonts)
			{
				if (f != Font) f.Dispose();
			}
			t_texts.Clear();
			t_fonts.Clear();
			t_points.Clear();
			Graphics g = CreateGraphics();
			//[parse]
			// Commands stand between tildes, so they have the odd indices.
			for (int i=0;i<parts.Length;i++)
			{
				string[] args = parts[i].Split(',');
				if (i % 2 == 0)
				{
					if (parts[i].Length > 0)
					{
						Size size = g.MeasureString(parts[i],font).ToSize();
						t_texts.Add(parts[i]);
						t_fonts.Add(font);
						t_points.Add(new Point(x,y));
						x = x + size.Width;
						right = Math.Max(right,x);
						bottom = Math.Max(bottom,y+size.Height);
					}
				}
				else if (args[0] == "Font")
				{
					FontStyle style = FontStyle.Regular;
					if (bool.Parse(args[3])) style |= FontStyle.Bold;
					if (bool.Parse(args[4])) style |= FontStyle.Italic;
					if (bool.Parse(args[5])) style |= FontStyle.Underline;
					font = new Font(args[1],float.Parse(args[2]),style,GraphicsUnit.Pixel);
				}
				else if (args[0] == "XTab")
				{
					x = t_margin + int.Parse(args[1]);
				}
				else if (args[0] == "YTab")
				{
					int y_tab = int.Parse(args[1]);
					y = (y_tab < 0) ? bottom : t_margin + y_tab;
				}
			}
			g.Dispose();
			Size = new Size(right+t_margin,bottom+t_margin);
			t_markup = markup;
		}

		private void TipPopup_Paint(object sender, PaintEventArgs e)
		{
			Brush brush = new SolidBrush(ForeColor);
			for (int i=0;i<t_texts.Count;i++)
			{
				e.Graphics.DrawString(t_texts[i],t_fonts[i],brush,t_points[i]);
			}
			brush.Dispose();
			ControlPaint.DrawBorder(e.Graphics,ClientRectangle,Color.FromKnownColor(KnownColor.WindowFrame),ButtonBorderStyle.Solid);
		}
	}
}
