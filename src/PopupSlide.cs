namespace Library
{
	/// <summary>
	/// The corner a pop-up slides in from or out to, see FormShadow.SlideIn and SlideOut.
	/// </summary>
	public enum PopupSlide
	{
		SlideFromUpperRight,
		SlideToUpperLeft
	}
}
