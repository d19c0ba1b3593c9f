/*
 * Drives PopupCalendar.User from xUnit tests, one pick per test, with a WinForms timer that fires
 * while User waits and runs the test's act once a FormCalendar is open and holds the mouse
 * capture. Send reaches the calendar's WndProc through reflection, so each mouse or key message is
 * handled before Send returns and act can read Value right after it. Cell and Arrow turn a day or
 * an arrow button into client coordinates from the calendar's font height. Each test makes its own
 * owner form, copies calendar state into locals inside act, asserts after User returns and
 * disposes the owner.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Library.Tests
{
	/// <summary>
	/// One pick per test through PopupCalendar.User, driven by the messages and keys that
	/// FormCalendar handles while it waits.
	/// </summary>
	public class CalendarTests
	{
		//[messages]
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int WM_KEYDOWN = 0x0100;

		//[helpers]
		private static Form Owner()
		{
			Form owner = new Form();
			// Without Manual the default start position can move the window when Show runs, and
			// the owner would not sit at these bounds.
			owner.StartPosition = FormStartPosition.Manual;
			owner.SetBounds(60,60,320,240);
			owner.Show();
			// Handles the messages from Show, so the owner is created and drawn before a pick uses
			// it as the parent.
			Application.DoEvents();
			return owner;
		}

		/// <summary>
		/// Runs User and hands the open calendar to act once Wait holds the capture. A failure in
		/// act ends the pick and is thrown here.
		/// </summary>
		private static DialogResult Pick(PopupCalendar popup, int x_pos, int y_pos, DateTimeFormatInfo info, string pattern, DateTime d_min, DateTime d_max, ref DateTime d_value, Action<FormCalendar> act)
		{
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 50;
			// A WinForms timer ticks only while this thread pumps messages, so this runs inside
			// User's wait, not after it returns.
			timer.Tick += delegate
			{
				FormCalendar calendar = Application.OpenForms.OfType<FormCalendar>().FirstOrDefault();
				// Until the calendar is up and has taken the capture, the tick returns and tries
				// again 50 ms later.
				if (calendar == null || !calendar.Capture) return;
				// Stopped before act, because act itself pumps messages (the tip test calls
				// DoEvents), and a second tick would run act again.
				timer.Stop();
				try
				{
					act(calendar);
				}
				catch (Exception e)
				{
					failure = e;
					// Abort is set so User returns instead of waiting for input that the failed
					// act will never send.
					calendar.DialogResult = DialogResult.Abort;
				}
			};
			timer.Start();
			DialogResult result = popup.User(x_pos,y_pos,info,pattern,d_min,d_max,ref d_value);
			timer.Dispose();
			if (failure != null) throw new Exception("act failed",failure);
			return result;
		}

		private static void Send(FormCalendar calendar, int msg, int w_param, int x, int y)
		{
			// lParam holds y in the high word and x in the low one, masked to 16 bits: x = -5, y =
			// 30 gives 0x001EFFFB.
			object[] args = { Message.Create(calendar.Handle,msg,(IntPtr)w_param,(IntPtr)(((y & 0xFFFF) << 16) | (x & 0xFFFF))) };
			// WndProc is protected, hence the reflection; a direct call needs no message queue and
			// runs the handler at once.
			typeof(FormCalendar).GetMethod("WndProc",BindingFlags.NonPublic | BindingFlags.Instance).Invoke(calendar,args);
		}

		private static void Key(FormCalendar calendar, Keys key)
		{
			Send(calendar,WM_KEYDOWN,(int)key,0,0);
		}

		/// <summary>
		/// The middle of the grid cell of day in the shown month, at the 8.25 pt layout.
		/// </summary>
		private static Point Cell(FormCalendar calendar, DateTime day)
		{
			// Index counts from the first grid cell, Sunday first: 1 March 2024 is a Friday (5),
			// so the 20th is index 24, column 3, row 3, at x = 4 + 84 + 14 = 102.
			int index = (int)new DateTime(day.Year,day.Month,1).DayOfWeek + day.Day - 1;
			// Integer percent: a font 13 pixels high gives cells 15 pixels high.
			int cell_height = calendar.Font.Height * 120 / 100;
			return new Point(4 + (index % 7) * 28 + 14,54 + (index / 7) * cell_height + cell_height / 2);
		}

		private static void DoubleClick(FormCalendar calendar, DateTime day)
		{
			Point p = Cell(calendar,day);
			Send(calendar,WM_LBUTTONDBLCLK,1,p.X,p.Y);
		}

		/// <summary>
		/// Arrow buttons: the year row or the month row, left (down) or right (up).
		/// </summary>
		private static void Arrow(FormCalendar calendar, bool month, bool up)
		{
			// The year row is centred half a line below y = 2, and the month row lies one cell
			// height lower.
			int y = 2 + calendar.Font.Height / 2 + (month ? calendar.Font.Height * 120 / 100 : 0);
			Send(calendar,WM_LBUTTONDOWN,1,up ? 157 : 45,y);
		}

		//[pick]
		[Fact]
		public void DoubleClickOnADayPicksIt()
		{
			Form owner = Owner();
			DateTime value = new DateTime(2024,3,10);
			bool owner_disabled = false;
			FormCalendar shown = null;
			DialogResult result = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",new DateTime(2024,1,1),new DateTime(2024,12,31),ref value,delegate(FormCalendar calendar)
			{
				shown = calendar;
				// Read inside act, since the owner is expected to be enabled again once User has
				// returned.
				owner_disabled = !owner.Enabled && calendar.Visible;
				DoubleClick(calendar,new DateTime(2024,3,20));
			});
			Assert.Equal(DialogResult.OK,result);
			Assert.Equal(new DateTime(2024,3,20),value);
			Assert.True(owner_disabled);
			Assert.True(owner.Enabled);
			Assert.True(shown.IsDisposed);
			Assert.Empty(Application.OpenForms.OfType<FormCalendar>());
			owner.Dispose();
		}

		//[browse]
		[Fact]
		public void ArrowsAndKeysBrowseWithWrapAndDayCap()
		{
			Form owner = Owner();
			DateTime value = new DateTime(2024,3,31);
			DateTime[] seen = new DateTime[9];
			DialogResult result = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",new DateTime(2020,1,1),new DateTime(2030,12,31),ref value,delegate(FormCalendar calendar)
			{
				// From 31 March 2024: month back caps to 29 Feb, year back to 28 Feb 2023, Left
				// one day, Up one week, Next one month forward.
				Arrow(calendar,true,false);
				seen[0] = calendar.Value;
				Arrow(calendar,false,false);
				seen[1] = calendar.Value;
				Key(calendar,Keys.Left);
				seen[2] = calendar.Value;
				Key(calendar,Keys.Up);
				seen[3] = calendar.Value;
				Key(calendar,Keys.Next);
				seen[4] = calendar.Value;
				// Ten month steps from March 2023 cross the year end into January 2024.
				for (int i=0;i<10;i++) Arrow(calendar,true,true);
				seen[5] = calendar.Value;
				Key(calendar,Keys.Prior);
				seen[6] = calendar.Value;
				Arrow(calendar,false,true);
				seen[7] = calendar.Value;
				// Down is one week forward, 20 to 27 December, which the grid for December 2024
				// then shows.
				Key(calendar,Keys.Down);
				seen[8] = calendar.Value;
				// The grid follows the shown month at once: the 5th of it is clickable.
				DoubleClick(calendar,new DateTime(2024,12,5));
			});
			Assert.Equal(new DateTime(2024,2,29),seen[0]);
			Assert.Equal(new DateTime(2023,2,28),seen[1]);
			Assert.Equal(new DateTime(2023,2,27),seen[2]);
			Assert.Equal(new DateTime(2023,2,20),seen[3]);
			Assert.Equal(new DateTime(2023,3,20),seen[4]);
			Assert.Equal(new DateTime(2024,1,20),seen[5]);
			Assert.Equal(new DateTime(2023,12,20),seen[6]);
			Assert.Equal(new DateTime(2024,12,20),seen[7]);
			Assert.Equal(new DateTime(2024,12,27),seen[8]);
			Assert.Equal(DialogResult.OK,result);
			Assert.Equal(new DateTime(2024,12,5),value);
			owner.Dispose();
		}

		//[cancel]
		[Fact]
		public void EscapeAndAClickOutsideCancel()
		{
			Form owner = Owner();
			DateTime value = new DateTime(2024,3,10);
			DialogResult escaped = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",new DateTime(2024,1,1),new DateTime(2024,12,31),ref value,delegate(FormCalendar calendar)
			{
				// Right moves the selection, yet after Escape the value handed in must come back
				// unchanged.
				Key(calendar,Keys.Right);
				Key(calendar,Keys.Escape);
			});
			Assert.Equal(DialogResult.Cancel,escaped);
			Assert.Equal(new DateTime(2024,3,10),value);
			FormShadow shadow = null;
			DialogResult clicked = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",new DateTime(2024,1,1),new DateTime(2024,12,31),ref value,delegate(FormCalendar calendar)
			{
				shadow = Application.OpenForms.OfType<FormShadow>().First();
				Key(calendar,Keys.Down);
				// x = -5 lies left of the client area; a press there is expected to cancel like
				// Escape.
				Send(calendar,WM_LBUTTONDOWN,1,-5,30);
			});
			Assert.Equal(DialogResult.Cancel,clicked);
			Assert.Equal(new DateTime(2024,3,10),value);
			Assert.True(shadow.IsDisposed);
			Assert.True(owner.Enabled);
			owner.Dispose();
		}

		//[today]
		[Fact]
		public void TodayLineFollowsThePatternAndSelectsToday()
		{
			Form owner = Owner();
			DateTime value = DateTime.Today.AddDays(-3);
			DateTime[] seen = new DateTime[2];
			// The long pattern makes the line span the face, the blank one falls back to the
			// short date pattern, so only the long line reaches x = 12.
			foreach (string pattern in new string[] { "   ", "dddd, dd MMMM yyyy" })
			{
				Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,pattern,DateTime.Today.AddDays(-20),DateTime.Today.AddDays(20),ref value,delegate(FormCalendar calendar)
				{
					// Near the bottom of the client area, at x = 12: only the line drawn with the
					// long pattern reaches that far.
					Send(calendar,WM_LBUTTONDOWN,1,12,calendar.ClientSize.Height - 4);
					// Slot 0 is the blank pattern, slot 1 the long one.
					seen[pattern.Trim().Length > 0 ? 1 : 0] = calendar.Value;
					Key(calendar,Keys.Escape);
				});
			}
			Assert.Equal(DateTime.Today.AddDays(-3),seen[0]);
			Assert.Equal(DateTime.Today,seen[1]);
			// Today is before this range, so Return after choosing today is expected to give the
			// range's first day.
			DialogResult result = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",DateTime.Today.AddDays(5),DateTime.Today.AddDays(20),ref value,delegate(FormCalendar calendar)
			{
				Key(calendar,Keys.Down);
				Send(calendar,WM_LBUTTONDOWN,1,calendar.ClientSize.Width / 2,calendar.ClientSize.Height - 4);
				Key(calendar,Keys.Return);
			});
			Assert.Equal(DialogResult.OK,result);
			Assert.Equal(DateTime.Today.AddDays(5),value);
			owner.Dispose();
		}

		//[range]
		[Fact]
		public void RangeAfterTodayBoundsEveryMove()
		{
			Form owner = Owner();
			// The 10th of next month is always after today, and its 9th lies in the same month, so
			// Cell finds that day in the grid on show.
			DateTime d_min = new DateTime(DateTime.Today.Year,DateTime.Today.Month,1).AddMonths(1).AddDays(9);
			DateTime d_max = d_min.AddDays(30);
			DateTime value = DateTime.Today;
			DateTime[] seen = new DateTime[5];
			DialogResult result = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",d_min,d_max,ref value,delegate(FormCalendar calendar)
			{
				seen[0] = calendar.MinDate;
				seen[1] = calendar.Value;
				// A double-click before d_min, Left and a month back must each leave the selection
				// at d_min.
				DoubleClick(calendar,d_min.AddDays(-1));
				Key(calendar,Keys.Left);
				Arrow(calendar,true,false);
				seen[2] = calendar.Value;
				Key(calendar,Keys.Next);
				// One month forward from the 10th already passes d_max, 30 days on, so both Next
				// presses are expected to stop at d_max.
				Key(calendar,Keys.Next);
				seen[3] = calendar.Value;
				Key(calendar,Keys.Escape);
			});
			Assert.Equal(d_min,seen[0]);
			Assert.Equal(d_min,seen[1]);
			Assert.Equal(d_min,seen[2]);
			Assert.Equal(d_max,seen[3]);
			Assert.Equal(DialogResult.Cancel,result);
			owner.Dispose();
		}

		//[look]
		[Fact]
		public void NamesComeFromTheCultureAndTheFontScales()
		{
			Form owner = Owner();
			DateTime value = new DateTime(2024,5,10);
			Rectangle wa = Screen.GetWorkingArea(owner.Bounds);
			Bitmap[] faces = new Bitmap[2];
			Rectangle[] placed = new Rectangle[2];
			string[] cultures = { "en-US", "de-DE" };
			for (int i=0;i<2;i++)
			{
				// A copy for this pass, so the delegate stores into the slot of its own pick.
				int n = i;
				// Asked for 50 pixels inside the bottom-right corner of the working area, where a
				// 272 by 213 calendar fits only if moved.
				Pick(new PopupCalendar(owner,11f),wa.Right - 50,wa.Bottom - 50,new CultureInfo(cultures[n]).DateTimeFormat,"",new DateTime(2024,1,1),new DateTime(2024,12,31),ref value,delegate(FormCalendar calendar)
				{
					placed[n] = calendar.Bounds;
					faces[n] = new Bitmap(calendar.Width,calendar.Height);
					calendar.DrawToBitmap(faces[n],new Rectangle(Point.Empty,calendar.Size));
					Key(calendar,Keys.Escape);
				});
			}
			Assert.Equal(new Size(272,213),placed[0].Size);
			Assert.True(wa.Contains(placed[0]));
			// "May" and "Mai", "Sun" and "So": the month and day-name bands differ.
			bool differ = false;
			// Rows 24 to 93 hold the month name and day names, which change with the culture while
			// the day numbers do not.
			for (int x=0;x<272 && !differ;x++)
			{
				for (int y=24;y<94 && !differ;y++)
				{
					differ = faces[0].GetPixel(x,y) != faces[1].GetPixel(x,y);
				}
			}
			Assert.True(differ);
			owner.Dispose();
		}

		//[shadow and slide]
		[Fact]
		public void ShadowLiesUnderTheCalendarAndSlides()
		{
			Form owner = Owner();
			DateTime value = new DateTime(2024,3,10);
			Rectangle bounds = Rectangle.Empty;
			Rectangle shadow_bounds = Rectangle.Empty;
			bool shadow_visible = false;
			double opacity = 0;
			FormShadow shadow = null;
			FormCalendar shown = null;
			DialogResult result = Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",new DateTime(2024,1,1),new DateTime(2024,12,31),ref value,delegate(FormCalendar calendar)
			{
				shown = calendar;
				shadow = Application.OpenForms.OfType<FormShadow>().First();
				bounds = calendar.Bounds;
				opacity = calendar.Opacity;
				shadow_bounds = shadow.Bounds;
				shadow_visible = shadow.Visible;
				Key(calendar,Keys.Right);
				Key(calendar,Keys.Return);
			});
			Assert.Equal(DialogResult.OK,result);
			Assert.Equal(new DateTime(2024,3,11),value);
			Assert.Equal(new Rectangle(100,120,204,160),bounds);
			Assert.Equal(1.0,opacity);
			Assert.True(shadow_visible);
			Assert.True(shadow_bounds.X > bounds.X && shadow_bounds.Y > bounds.Y && shadow_bounds.Size == bounds.Size);
			// Slid out towards its upper-left corner.
			Assert.Equal(bounds.Location,shown.Location);
			Assert.True(shown.Width < bounds.Width);
			Assert.False(shadow.Visible);
			owner.Dispose();
		}

		//[tip]
		[Fact]
		public void HintTipShowsTwoLinesAndHandMarksTheHotAreas()
		{
			Form owner = Owner();
			DateTime value = new DateTime(2024,3,10);
			Form tip = null;
			Point tip_at = Point.Empty;
			Point pointer = Point.Empty;
			bool shown = false;
			bool gone = false;
			int line_height = 0;
			Cursor[] cursors = new Cursor[2];
			Pick(new PopupCalendar(owner),100,120,CultureInfo.InvariantCulture.DateTimeFormat,"",new DateTime(2024,1,1),new DateTime(2024,12,31),ref value,delegate(FormCalendar calendar)
			{
				// Over the left arrow of the year row, a hot area; x = 2 at mid height is not one.
				Send(calendar,WM_MOUSEMOVE,0,45,2 + calendar.Font.Height / 2);
				cursors[0] = calendar.Cursor;
				Send(calendar,WM_MOUSEMOVE,0,2,calendar.ClientSize.Height / 2);
				cursors[1] = calendar.Cursor;
				// The tip is expected relative to the real screen pointer, not to the coordinates
				// sent in the messages.
				pointer = Cursor.Position;
				DateTime until = DateTime.Now.AddSeconds(3);
				// TipPopup counts in 100 ms ticks that fire only while messages are pumped, so
				// this loop pumps for up to three seconds.
				while ((tip == null || !tip.Visible) && DateTime.Now < until)
				{
					Application.DoEvents();
					tip = calendar.OwnedForms.OfType<TipPopup>().FirstOrDefault();
				}
				shown = tip.Visible;
				tip_at = tip.Location;
				line_height = calendar.Font.Height;
				// A key press is expected to hide a tip that is up.
				Key(calendar,Keys.Up);
				gone = !tip.Visible;
				Key(calendar,Keys.Escape);
			});
			Assert.Equal(Cursors.Hand,cursors[0]);
			Assert.Equal(Cursors.Default,cursors[1]);
			Assert.Equal(new Point(pointer.X + 24,pointer.Y + 24),tip_at);
			Assert.True(shown);
			Assert.True(tip.Height >= 2 * line_height && tip.Width > 100);
			Assert.True(gone);
			owner.Dispose();
		}
	}
}
