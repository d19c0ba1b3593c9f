/*
 * Shows a borderless popup month calendar for picking one date between a minimum and a maximum.
 * The caller sets the bounds and Value, then calls Start to place and show the form, Wait to pump
 * messages under mouse capture until a click or key sets DialogResult, and Stop to give control
 * back to the owner. Paint redraws the whole face off screen and records the hit rectangles and
 * the h_days table. WndProc, MouseMove and GridHit read those back, so hit tests always match the
 * last paint. Mouse and key input move the selection through JumpTo, which clamps to the bounds
 * and repaints at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Library
{
	public class FormCalendar : Form
	{
		//[messages]
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int WM_RBUTTONUP = 0x0205;
		private const int WM_RBUTTONDBLCLK = 0x0206;
		private const int WM_MBUTTONDOWN = 0x0207;
		private const int WM_MBUTTONUP = 0x0208;
		private const int WM_MBUTTONDBLCLK = 0x0209;
		/// <summary>
		/// Passed to ShowWindow in Start so the window appears without being activated by that
		/// call.
		/// </summary>
		private const int SW_SHOWNOACTIVATE = 4;

		//[vars]
		private int win_width;
		private int win_height;
		/// <summary>
		/// Hint popup shown while the mouse moves over the form; it is hidden on any click, key or
		/// exit.
		/// </summary>
		private TipPopup t_popup;
		/// <summary>
		/// Pixel offset of the hint from the cursor, both across and down; t_on and t_off are
		/// passed through to DisplayTimer.
		/// </summary>
		private int t_offset;
		private int t_on;
		private int t_off;
		/// <summary>
		/// Last mouse position seen; starting at -1 makes the first move always count as a change.
		/// </summary>
		private int hit_x;
		private int hit_y;
		private System.Globalization.DateTimeFormatInfo form_info;
		/// <summary>
		/// When non-blank after trimming, it formats the Today line in place of ShortDatePattern.
		/// </summary>
		public string custom_pattern;
		private DateTime my_min;
		private DateTime my_max;
		private DateTime my_value;
		/// <summary>
		/// Hit rectangles are filled in by Paint and are Empty until the first paint, so clicks
		/// before then match nothing.
		/// </summary>
		private Rectangle h_y_down;
		private Rectangle h_y_up;
		private Rectangle h_m_down;
		private Rectangle h_m_up;
		private Rectangle h_month;
		private Rectangle h_grid;
		/// <summary>
		/// Indexed [column, row]; holds the day of month for cells that can be picked, and 0 for
		/// cells of other months or outside the bounds.
		/// </summary>
		private int[,] h_days;
		private Rectangle h_today;
		private System.ComponentModel.IContainer components;

		public FormCalendar(System.Globalization.DateTimeFormatInfo FormInfo, float FontPoint)
		{
			InitializeComponent();

			Font = new Font("Microsoft Sans Serif",
				FontPoint,
				System.Drawing.FontStyle.Bold,
				System.Drawing.GraphicsUnit.Point);

			// Scales the 204x160 base size, which is laid out for 8.25pt, by the font size. At
			// 11pt: 204*11/8.25 = 272 and 160*11/8.25 = 213.3, truncated to 213. Paint lays out
			// from win_width and win_height.
			win_width = (int)(Size.Width * FontPoint / 8.25f);
			win_height = (int)(Size.Height * FontPoint / 8.25f);
			Size = new Size(win_width,win_height);

			t_popup = new TipPopup();
			t_offset = 24;
			t_on = 10;
			t_off = 200;
			hit_x = -1;
			hit_y = -1;
			form_info = FormInfo;
			custom_pattern = String.Empty;
			// Min and max both start at today, so a later MinDate is cut to today until MaxDate is
			// raised; the order in which the caller sets them matters.
			my_min = DateTime.Today;
			my_max = DateTime.Today;
			my_value = DateTime.Today;
			h_y_down = Rectangle.Empty;
			h_y_up = Rectangle.Empty;
			h_m_down = Rectangle.Empty;
			h_m_up = Rectangle.Empty;
			h_month = Rectangle.Empty;
			h_grid = Rectangle.Empty;
			h_days = new int[7,6];
			h_today = Rectangle.Empty;
		}

		public string CustomPattern
		{
			get
			{
				return custom_pattern;
			}
			set
			{
				custom_pattern = value;
			}
		}

		public DateTime MinDate
		{
			get
			{
				return my_min;
			}
			set
			{
				// A minimum above the current maximum becomes the maximum; Value = Value then
				// re-clamps the selection into the new range.
				DateTime v = value;
				if (v > my_max) v = my_max;
				if (my_min != v)
				{
					my_min = v;
					Value = Value;
				}
			}
		}

		public DateTime MaxDate
		{
			get
			{
				return my_max;
			}
			set
			{
				DateTime v = value;
				if (v < my_min) v = my_min;
				if (my_max != v)
				{
					my_max = v;
					Value = Value;
				}
			}
		}

		public DateTime Value
		{
			get
			{
				return my_value;
			}
			set
			{
				// Only stores the clamped value and does not repaint, unlike JumpTo.
				DateTime new_value = value;
				if (new_value < my_min) new_value = my_min;
				if (new_value > my_max) new_value = my_max;
				if (my_value != new_value)
				{
					my_value = new_value;
				}
			}
		}

		/// <summary>
		/// Clamps the requested corner so the whole form stays inside the working area; e.g. area
		/// 0..1920, width 272, x 1800 gives min(1648,1800) = 1648.
		/// </summary>
		public void Start(Form f, int x_pos, int y_pos)
		{
			Owner = f;
			Rectangle wa = Screen.GetWorkingArea(f.Bounds);
			x_pos = Math.Max(wa.X, Math.Min(wa.X + wa.Width - Size.Width, x_pos));
			y_pos = Math.Max(wa.Y, Math.Min(wa.Y + wa.Height - Size.Height, y_pos));
			SetBounds(x_pos,y_pos,Size.Width,Size.Height);
			WinAPI.ShowWindow(Handle,SW_SHOWNOACTIVATE);
			Activate();
			// The owner takes no input while the popup is up; Stop enables it again.
			if (f!=null) f.Enabled = false;
		}

		/// <summary>
		/// Capture sends mouse messages from anywhere on screen here, and IsValid reads it, so
		/// input is handled only inside this loop, which ends once a handler sets DialogResult.
		/// </summary>
		public DialogResult Wait()
		{
			DialogResult = DialogResult.None;
			Capture = true;
			do
			{
				PopupWait.DoPump(this);
			} while (DialogResult == DialogResult.None);
			Capture = false;
			t_popup.DisplayOff();
			return DialogResult;
		}

		public void Stop()
		{
			Form f = Owner;
			if (f!=null)
			{
				f.Enabled = true;
				f.Activate();
			}
			Hide();
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_LBUTTONDOWN:
				case WM_LBUTTONDBLCLK:
				case WM_RBUTTONDOWN:
				case WM_RBUTTONDBLCLK:
				case WM_MBUTTONDOWN:
				case WM_MBUTTONDBLCLK:
					if (IsValid())
					{
						int x,y,ty,tm,td;
						int day;
						t_popup.DisplayOff();
						// Low word is x, high word is y; masking turns negative coordinates from
						// clicks left of or above the form into large values, which fall outside
						// the client area and cancel.
						x = m.LParam.ToInt32() & 0xFFFF;
						y = (m.LParam.ToInt32() >> 16) & 0xFFFF;
						if (this.ClientRectangle.Contains(x,y))
						{
							// Year steps keep month and day, shortening the day when needed: 29
							// Feb 2024 down one year gives 28 Feb 2023.
							if (h_y_down.Contains(x,y))
							{
								ty = my_value.Year;
								tm = my_value.Month;
								td = my_value.Day;
								ty = ty - 1;
								td = Math.Min(td,DateTime.DaysInMonth(ty,tm));
								JumpTo(new System.DateTime(ty,tm,td));
							}
							if (h_y_up.Contains(x,y))
							{
								ty = my_value.Year;
								tm = my_value.Month;
								td = my_value.Day;
								ty = ty + 1;
								td = Math.Min(td,DateTime.DaysInMonth(ty,tm));
								JumpTo(new System.DateTime(ty,tm,td));
							}
							// Month steps wrap the year, and the day is cut to the new month: 31
							// Mar goes to 28 or 29 Feb, and January goes to December of the year
							// before.
							if (h_m_down.Contains(x,y))
							{
								ty = my_value.Year;
								tm = my_value.Month;
								td = my_value.Day;
								tm = tm - 1;
								if (tm < 1)
								{
									tm = 12;
									ty = ty - 1;
								}
								td = Math.Min(td,DateTime.DaysInMonth(ty,tm));
								JumpTo(new System.DateTime(ty,tm,td));
							}
							if (h_m_up.Contains(x,y))
							{
								ty = my_value.Year;
								tm = my_value.Month;
								td = my_value.Day;
								tm = tm + 1;
								if (tm > 12)
								{
									tm = 1;
									ty = ty + 1;
								}
								td = Math.Min(td,DateTime.DaysInMonth(ty,tm));
								JumpTo(new System.DateTime(ty,tm,td));
							}
							// GridHit gives 0 for faded or hatched cells, so those do nothing; a
							// single click selects, and a left double-click on a day that JumpTo
							// accepted confirms with OK.
							if (h_grid.Contains(x,y))
							{
								day = GridHit(h_grid,x,y);
								if (day > 0)
								{
									ty = my_value.Year;
									tm = my_value.Month;
									if (JumpTo(new System.DateTime(ty,tm,day)))
									{
										if (m.Msg == WM_LBUTTONDBLCLK)
										{
											DialogResult = DialogResult.OK;
										}
									}
								}
							}
							// Today is clamped by JumpTo when it lies outside the bounds.
							if (h_today.Contains(x,y))
							{
								JumpTo(DateTime.Today);
								break;
							}
						}
						else
						{
							// Any click outside the form, caught through capture, cancels the
							// popup.
							DialogResult = DialogResult.Cancel;
							break;
						}
					}
					break;
				// Button-up messages are swallowed so only the down and double-click messages act.
				case WM_LBUTTONUP:
				case WM_RBUTTONUP:
				case WM_MBUTTONUP:
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		/// <summary>
		/// Empty because Paint covers the whole face with a bitmap; erasing first would only cause
		/// flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		private void FormCalendar_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			//[vars]
			int a,c;
			int border = 4;
			int padding = 2;
			// At the 204x160 base the year band is 160*22/100 = 35 high, the day-name band 17, and
			// the body the rest, 108. The year and month name share the top band.
			Rectangle RectYear = new Rectangle(0,0,win_width,(win_height*22)/100);
			Rectangle RectMonth = new Rectangle(0,RectYear.Bottom,win_width,(win_height*11)/100);
			Rectangle RectBody = new Rectangle(0,RectMonth.Bottom,win_width,win_height-RectMonth.Bottom);
			// Seven equal columns inside the border: (204 - 8) / 7 = 28 at the base size.
			int cell_width = (win_width - border*2)/7;
			int cell_height = (Font.Height*120)/100;
			// Arrow buttons are a third of a column wide and sit centred in columns 1 and 5, on
			// either side of the centred text.
			int btn_width = cell_width/3;
			int btn_height = Font.Height;
			Rectangle RectGrid = new Rectangle(RectBody.X+border,RectBody.Y+padding,cell_width*7,cell_height*6);
			//[draw]
			Bitmap b1 = new Bitmap(win_width,win_height);
			Graphics g1 = Graphics.FromImage(b1);
			//[vars]
			int x;
			int y;
			// Half-transparent pens give the arrows a bevel: light on one edge, dark and faint on
			// the others.
			Pen p_high = new Pen(Color.FromArgb(128,255,255,255),2);
			Pen p_dark = new Pen(Color.FromArgb(128,0,0,0),2);
			Pen p_low = new Pen(Color.FromArgb(64,0,0,0),2);
			//[prepare scratch]
			Bitmap b0 = new Bitmap(win_width,win_height);
			Graphics g = Graphics.FromImage(b0);
			Brush u;
			u = new SolidBrush(Color.FromKnownColor(KnownColor.ActiveCaption));
			g.FillRectangle(u,RectYear);
			u.Dispose();
			u = new SolidBrush(Color.FromKnownColor(KnownColor.InactiveCaption));
			g.FillRectangle(u,RectMonth);
			u.Dispose();
			u = new SolidBrush(Color.FromKnownColor(KnownColor.Window));
			g.FillRectangle(u,RectBody);
			u.Dispose();
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			Effects.Make3dEdge(g,RectYear);
			Effects.Make3dEdge(g,RectMonth);
			Effects.Make3dEdge(g,RectBody);
			//[fill]
			{
				Brush brush = new SolidBrush(Color.FromKnownColor(KnownColor.ActiveCaptionText));
				//[vars]
				x = 0;
				y = 0;
				int year = my_value.Year;
				string s = year.ToString();
				{
					Size size = g.MeasureString(s,Font).ToSize();
					{
						//[year]
						x = RectYear.X + (RectYear.Width-size.Width)/2;
						y = RectYear.Y + padding;
						g.DrawString(s,Font,brush,x,y);
						h_y_down = new Rectangle(RectYear.X+border+cell_width+(cell_width-btn_width)/2,y,btn_width,btn_height);
						h_y_up = new Rectangle(RectYear.X+border+cell_width*5+(cell_width-btn_width)/2,y,btn_width,btn_height);
						//[month]
						y = y + cell_height;
						int month = my_value.Month;
						// MonthNames is zero-based, so month 1 reads index 0.
						s = form_info.MonthNames[month-1];
						{
							Size size2 = g.MeasureString(s,Font).ToSize();
							{
								x = RectYear.X + (RectYear.Width-size2.Width)/2;
								g.DrawString(s,Font,brush,x,y);
								h_m_down = new Rectangle(RectYear.X+border+cell_width+(cell_width-btn_width)/2,y,btn_width,btn_height);
								h_m_up = new Rectangle(RectYear.X+border+cell_width*5+(cell_width-btn_width)/2,y,btn_width,btn_height);
								h_month = new Rectangle(x,y,size2.Width,size2.Height);
								y = y + cell_height;
							}
						}
					}
				}
				brush.Dispose();
			}
			//[arrows]
			{
				Brush brush = new SolidBrush(Color.FromKnownColor(KnownColor.InactiveCaption));
				ArrowDown(g,h_y_down,brush,p_high,p_low,p_dark);
				ArrowUp(g,h_y_up,brush,p_high,p_low,p_dark);
				ArrowDown(g,h_m_down,brush,p_high,p_low,p_dark);
				ArrowUp(g,h_m_up,brush,p_high,p_low,p_dark);
				brush.Dispose();
			}
			//[fill]
			{
				Brush brush = new SolidBrush(Color.FromKnownColor(KnownColor.InactiveCaptionText));
				//[vars]
				x = 0;
				y = 0;
				for (c=0;c<7;c++)
				{
					//[day name]
					string s = form_info.AbbreviatedDayNames[c];
					{
						Size size = g.MeasureString(s,Font).ToSize();
						{
							x = RectMonth.X + border + c*cell_width;
							y = RectMonth.Y + padding;
							g.DrawString(s,Font,brush,x+(cell_width-size.Width)/2,y);
						}
					}
				}
				brush.Dispose();
			}
			//[fill]
			{
				//[max]
				Brush brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent25,Color.FromArgb(96,80,80,80),Color.FromArgb(0,255,255,255));
				//[vars]
				x = 0;
				y = 0;
				int year = my_value.Year;
				int month = my_value.Month;
				h_grid = RectGrid;
				// Backs up from the 1st to the Sunday before it (DayOfWeek Sunday is 0), so column
				// 0 always matches AbbreviatedDayNames[0]; e.g. 1 Mar 2024 is a Friday (5) and the
				// grid starts on 25 Feb. Six rows of 7 cover any month.
				DateTime this_day = new DateTime(year,month,1);
				this_day = this_day.AddDays(-(int)this_day.DayOfWeek);
				y = RectGrid.Y;
				for (a=0;a<6;a++)
				{
					for (c=0;c<7;c++)
					{
						string s = this_day.Day.ToString();
						{
							Size size = g.MeasureString(s,Font).ToSize();
							{
								//[now]
								x = RectGrid.X + c*cell_width;
								// Cleared on every paint and set only for in-month days within the
								// bounds, so stale days from a previous month cannot be hit.
								h_days[c,a] = 0;
								//[color]
								Color D_CLR = Color.FromKnownColor(KnownColor.WindowText);
								if (this_day == DateTime.Today)
								{
									D_CLR = Color.FromKnownColor(KnownColor.Red);
								}
								if (this_day.Month == month)
								{
									// Days of this month outside the bounds are hatched and left
									// at 0, so they cannot be clicked.
									if (this_day < my_min || this_day > my_max)
									{
										g.FillRectangle(brush,x,y,cell_width,cell_height);
									}
									else
									{
										h_days[c,a] = this_day.Day;
									}
								}
								else
								{
									// Days of the months before and after are faded to alpha 96
									// and never become clickable.
									D_CLR = Color.FromArgb(96,D_CLR);
								}
								//[select]
								if (this_day == my_value)
								{
									Brush brush2 = new SolidBrush(Color.FromKnownColor(KnownColor.Highlight));
									g.FillRectangle(brush2,x,y,cell_width,cell_height);
									brush2.Dispose();
									D_CLR = Color.FromKnownColor(KnownColor.HighlightText);
								}
								//[text]
								Brush brush3 = new SolidBrush(D_CLR);
								// Day numbers are right-aligned in their cells.
								g.DrawString(s,Font,brush3,x+(cell_width-size.Width),y);
								brush3.Dispose();
								//[3d]
								if (this_day == my_value)
								{
									Effects.Make3dEdge(g,new Rectangle(x,y,cell_width,cell_height));
								}
								//[next]
								this_day = this_day.AddDays(1.0);
							}
						}
					}
					y = y + cell_height;
				}
				brush.Dispose();
			}
			//[today]
			{
				string s = "Today:  " + DateTime.Today.ToString((custom_pattern.Trim().Length>0)?(custom_pattern):(form_info.ShortDatePattern),form_info);
				Size size = g.MeasureString(s,Font).ToSize();
				{
					x = RectBody.X + (RectBody.Width-size.Width)/2;
					y = RectBody.Bottom - padding - size.Height;
					Brush brush = new SolidBrush(Color.FromKnownColor(KnownColor.WindowText));
					g.DrawString(s,Font,brush,x,y);
					h_today = new Rectangle(x,y,size.Width,size.Height);
					brush.Dispose();
				}
			}
			//[cleanup]
			p_high.Dispose();
			p_dark.Dispose();
			p_low.Dispose();
			//[3d]
			Effects.Make3dFace(g,new Rectangle(0,0,win_width,win_height));
			g.Dispose();
			//[dump]
			g1.DrawImage(b0,0,0);
			b0.Dispose();
			g1.Dispose();
			// Anchors the bitmap to the bottom-right corner; the offset is 0 when the client size
			// equals the scaled size.
			e.Graphics.DrawImage(b1,ClientSize.Width-win_width,ClientSize.Height-win_height);
			b1.Dispose();
		}

		/// <summary>
		/// Arrows move by a day or a week, and Page Up and Page Down by a month with the day cut to
		/// fit; JumpTo stops at a bound instead of going past it. Enter and Escape end Wait.
		/// </summary>
		private void FormCalendar_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (IsValid())
			{
				t_popup.DisplayOff();
				switch (e.KeyData)
				{
					case Keys.End:
					case Keys.Home:
						//ignore
						break;
					case Keys.Return:
						DialogResult = System.Windows.Forms.DialogResult.OK;
						break;
					case Keys.Escape:
						DialogResult = System.Windows.Forms.DialogResult.Cancel;
						break;
					case Keys.Up:
						JumpTo(my_value.AddDays(-7.0));
						break;
					case Keys.Down:
						JumpTo(my_value.AddDays(7.0));
						break;
					case Keys.Left:
						JumpTo(my_value.AddDays(-1.0));
						break;
					case Keys.Right:
						JumpTo(my_value.AddDays(1.0));
						break;
					case Keys.Prior:
					{
						int _year = my_value.Year;
						int _month = my_value.Month;
						int _day = my_value.Day;
						_month = _month - 1;
						if (_month < 1)
						{
							_month = 12;
							_year = _year - 1;
						}
						_day = Math.Min(_day,DateTime.DaysInMonth(_year,_month));
						JumpTo(new System.DateTime(_year,_month,_day));
						break;
					}
					case Keys.Next:
					{
						int _year = my_value.Year;
						int _month = my_value.Month;
						int _day = my_value.Day;
						_month = _month + 1;
						if (_month > 12)
						{
							_month = 1;
							_year = _year + 1;
						}
						_day = Math.Min(_day,DateTime.DaysInMonth(_year,_month));
						JumpTo(new System.DateTime(_year,_month,_day));
						break;
					}
				}
			}
		}

		private void FormCalendar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (IsValid())
			{
				// Ignores mouse-move messages that repeat the last position, so the hint timer is
				// not restarted needlessly.
				if (hit_x != e.X || hit_y != e.Y)
				{
					hit_x = e.X;
					hit_y = e.Y;
					if (this.ClientRectangle.Contains(e.X,e.Y))
					{
						//[tip]
						{
							//[build]
							string s = "~Font,Microsoft Sans Serif,"
								+ Font.Height.ToString()
								+ ",false,false,false~~XTab,0~~YTab,-1~Press [Enter] for OK~XTab,0~~YTab,-1~Press [Esc] for Cancel";
							//[show]
							t_popup.DisplayTimer(
								true,
								this,
								s,
								System.Windows.Forms.Cursor.Position.X + t_offset,
								System.Windows.Forms.Cursor.Position.Y + t_offset,
								t_on,
								t_off);
						}
						//[collapse]
						if (h_y_down.Contains(e.X,e.Y)
							|| h_y_up.Contains(e.X,e.Y)
							|| h_m_down.Contains(e.X,e.Y)
							|| h_m_up.Contains(e.X,e.Y)
							|| (h_grid.Contains(e.X,e.Y) && GridHit(h_grid,e.X,e.Y)>0)
							|| h_today.Contains(e.X,e.Y))
						{
							Cursor = Cursors.Hand;
						}
						else
						{
							Cursor = Cursors.Default;
						}
					}
					else
					{
						t_popup.DisplayOff();
						Cursor = Cursors.Default;
					}
				}
			}
		}

		/// <summary>
		/// Menu item that carries a month number and wires its click handler at construction.
		/// </summary>
		private class MonthMenuItem : ToolStripMenuItem
		{
			public int Month;

			public MonthMenuItem(EventHandler Click, string Text, int Month)
			{
				this.Click += Click;
				this.Text = Text;
				this.Month = Month;
			}
		}

		/// <summary>
		/// Draws a triangle with its tip at the middle of the left edge and its base on the right
		/// edge, then bevels its three sides.
		/// </summary>
		private void ArrowDown(Graphics g, Rectangle r, Brush b, Pen e_high, Pen e_low, Pen e_dark)
		{
			//[data]
			Point[] dots = new Point[3];
			dots[0].X = r.Left;
			dots[0].Y = (r.Top + r.Bottom)/2;
			dots[1].X = r.Right;
			dots[1].Y = r.Top;
			dots[2].X = r.Right;
			dots[2].Y = r.Bottom;
			//[stage1]
			g.FillPolygon (b,dots);
			//[e1]
			g.DrawLine (e_high,dots[0],dots[1]);
			g.DrawLine (e_dark,dots[1],dots[2]);
			g.DrawLine (e_low,dots[2],dots[0]);
		}

		/// <summary>
		/// Mirror of ArrowDown: the tip is at the right edge middle and the base is on the left.
		/// </summary>
		private void ArrowUp(Graphics g, Rectangle r, Brush b, Pen e_high, Pen e_low, Pen e_dark)
		{
			//[data]
			Point[] dots = new Point[3];
			dots[0].X = r.Right;
			dots[0].Y = (r.Top + r.Bottom)/2;
			dots[1].X = r.Left;
			dots[1].Y = r.Top;
			dots[2].X = r.Left;
			dots[2].Y = r.Bottom;
			//[stage1]
			g.FillPolygon (b,dots);
			//[e1]
			g.DrawLine (e_low,dots[0],dots[1]);
			g.DrawLine (e_high,dots[1],dots[2]);
			g.DrawLine (e_dark,dots[2],dots[0]);
		}

		//[functions]
		private bool JumpTo(DateTime d_jump)
		{
			bool ok = true;
			if (d_jump < my_min)
			{
				d_jump = my_min;
				ok = false;
			}
			if (d_jump > my_max)
			{
				d_jump = my_max;
				ok = false;
			}
			if (my_value != d_jump)
			{
				my_value = d_jump;
				this.Invalidate();
				this.Update();
			}
			return ok;
		}

		/// <summary>
		/// True only while Wait holds mouse capture, so input before Wait or after it returns is
		/// ignored.
		/// </summary>
		private bool IsValid()
		{
			return this.Capture;
		}

		private int GridHit(Rectangle r, int x, int y)
		{
			//[vars]
			int cell_width = r.Width/7;
			// h_grid is exactly 7 cells by 6 rows, so these divisions give the cell size of the last
			// paint. A click inside h_grid therefore yields indices 0..6 and 0..5.
			int cell_height = r.Height/6;
			//[paren]
			int day_x = (x - r.X)/cell_width;
			int day_y = (y - r.Y)/cell_height;
			//[return]
			return h_days[day_x,day_y];
		}

		//[layout]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// AutoScaleMode None leaves the constructor's font scaling as the only resizing. With no
		/// border, Size equals ClientSize, which is the 204x160 base. Opacity starts at 0, so the
		/// form stays invisible until something raises it.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new System.Drawing.Size(204,160);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FormCalendar";
			Opacity = 0;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormCalendar_Paint);
			this.MouseMove += new MouseEventHandler(this.FormCalendar_MouseMove);
			this.KeyDown += new KeyEventHandler(this.FormCalendar_KeyDown);
			this.ResumeLayout(false);
		}
	}
}
