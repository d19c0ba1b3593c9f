using System;
using System.Drawing;
using System.Windows.Forms;

namespace Library
{
	/// <summary>
	/// Raised 3D edges drawn over a face that is already filled.
	/// </summary>
	public static class Effects
	{
		/// <summary>
		/// A thin raised edge: light top and left, dark bottom and right, half transparent so the
		/// fill below shows through.
		/// </summary>
		public static void Make3dEdge(Graphics g, Rectangle r)
		{
			//[vars]
			Pen p_high = new Pen(Color.FromArgb(160,255,255,255));
			Pen p_dark = new Pen(Color.FromArgb(128,0,0,0));
			//[draw]
			g.DrawLine(p_high,r.Left,r.Top,r.Right-1,r.Top);
			g.DrawLine(p_high,r.Left,r.Top,r.Left,r.Bottom-1);
			g.DrawLine(p_dark,r.Left,r.Bottom-1,r.Right-1,r.Bottom-1);
			g.DrawLine(p_dark,r.Right-1,r.Top,r.Right-1,r.Bottom-1);
			//[cleanup]
			p_high.Dispose();
			p_dark.Dispose();
		}

		/// <summary>
		/// The raised frame of a whole face, in the system's 3D colours.
		/// </summary>
		public static void Make3dFace(Graphics g, Rectangle r)
		{
			ControlPaint.DrawBorder3D(g,r,Border3DStyle.Raised);
		}
	}
}
