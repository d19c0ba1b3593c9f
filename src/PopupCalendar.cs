using System;
using System.Windows.Forms;

namespace Library
{
	/// <summary>
	/// Runs one modal date pick per User call. The shadow and calendar forms are created and
	/// disposed each time.
	/// </summary>
	public class PopupCalendar
	{
		//[init]
		private Form ParentForm;
		private float FontPoint;
		private FormShadow TheShadow;
		private FormCalendar TheCalendar;

		public PopupCalendar(Form parent_form)
		{
			ParentForm = parent_form;
			FontPoint = 8.25f;
			TheShadow = null;
			TheCalendar = null;
		}

		public PopupCalendar(Form parent_form, float font_point)
		{
			ParentForm = parent_form;
			FontPoint = font_point;
			TheShadow = null;
			TheCalendar = null;
		}

		//[user]
		public DialogResult User(int x_pos, int y_pos, System.Globalization.DateTimeFormatInfo form_info, string custom_pattern, DateTime d_min, DateTime d_max, ref DateTime d_value)
		{
			//[config]
			TheShadow = new FormShadow();
			TheShadow.Start(ParentForm);
			TheCalendar = new FormCalendar(form_info, FontPoint);
			TheCalendar.CustomPattern = custom_pattern;
			// MinDate is set first, then MaxDate, then MinDate again, since MinDate never passes the
			// MaxDate in force (today at first); then Value, so Value is clamped to both bounds.
			TheCalendar.MinDate = d_min;
			TheCalendar.MaxDate = d_max;
			TheCalendar.MinDate = d_min;
			TheCalendar.Value = d_value;
			TheCalendar.Start(ParentForm,x_pos,y_pos);
			//[zoom in]
			TheShadow.ShadowTo(TheCalendar);
			TheShadow.SlideIn(TheCalendar,PopupSlide.SlideFromUpperRight);
			//make selection
			DialogResult result = TheCalendar.Wait();
			// d_value is written only on OK. On cancel it keeps the caller's value.
			if (result == DialogResult.OK)
			{
				//read the selection
				d_value = TheCalendar.Value;
				TheShadow.SlideOut(TheCalendar,PopupSlide.SlideToUpperLeft);
			}
			else
			{
				//[fade out brutal]
				TheShadow.Opacity = 0;
				// On cancel both forms are made transparent and the queue is pumped so they vanish
				// at once rather than sliding.
				TheCalendar.Opacity = 0;
				Application.DoEvents();
			}
			//[zoom out]
			TheShadow.Stop();
			// Re-enables and activates the owner before the calendar is disposed.
			TheCalendar.Stop();
			TheShadow.Dispose();
			TheCalendar.Dispose();
			TheShadow = null;
			TheCalendar = null;
			return result;
		}
	}
}
