using System;
using System.Windows.Forms;
using System.Drawing;

namespace Library
{
	/// <summary>
	/// Dark, half transparent window that lies under a pop-up, a few pixels down and right, and
	/// follows it while it slides in and out.
	/// </summary>
	public class FormShadow : Form
	{
		//[vars]
		private int s_offset;
		private int s_steps;
		private int s_delay;

		public FormShadow()
		{
			s_offset = 4;
			s_steps = 8;
			s_delay = 15;
		}

		/// <summary>
		/// Never takes activation, so the pop-up above it keeps the keyboard.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		public void Start(Form f)
		{
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.Black;
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Owner = f;
		}

		/// <summary>
		/// Shows the shadow at the form's size, offset down and right, and puts the form above it.
		/// </summary>
		public void ShadowTo(Form f)
		{
			SetBounds(f.Left+s_offset,f.Top+s_offset,f.Width,f.Height);
			Opacity = 0.5;
			Show();
			f.BringToFront();
		}

		/// <summary>
		/// Grows the form from a small rectangle at the corner to the bounds that it has now,
		/// fading it in. It ends at exactly those bounds with full opacity.
		/// </summary>
		public void SlideIn(Form f, PopupSlide slide)
		{
			Rectangle full = f.Bounds;
			for (int step=1;step<=s_steps;step++)
			{
				SlideStep(f,full,slide,step);
			}
		}

		/// <summary>
		/// Shrinks the form towards the corner, fading it out.
		/// </summary>
		public void SlideOut(Form f, PopupSlide slide)
		{
			Rectangle full = f.Bounds;
			for (int step=s_steps-1;step>=0;step--)
			{
				SlideStep(f,full,slide,step);
			}
		}

		public void Stop()
		{
			Hide();
		}

		//[functions]
		/// <summary>
		/// Puts the form and the shadow at step of s_steps of the full bounds, anchored at the
		/// upper corner that slide names, and shows the result before a short rest.
		/// </summary>
		private void SlideStep(Form f, Rectangle full, PopupSlide slide, int step)
		{
			//[vars]
			int w = Math.Max(1,full.Width*step/s_steps);
			int h = Math.Max(1,full.Height*step/s_steps);
			int x = full.X;
			if (slide == PopupSlide.SlideFromUpperRight) x = full.Right - w;
			//[move]
			f.SetBounds(x,full.Y,w,h);
			f.Opacity = (double)step/s_steps;
			SetBounds(x+s_offset,full.Y+s_offset,w,h);
			f.Invalidate();
			f.Update();
			Application.DoEvents();
			System.Threading.Thread.Sleep(s_delay);
		}
	}
}
