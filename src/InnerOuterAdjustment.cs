namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
	/// <summary>
	/// The difference between a window's outer rectangle, which may include invisible resize borders, and its
	/// inner, visible frame.
	/// </summary>
	public class InnerOuterAdjustment
	{
		/// <summary>inner.Left - outer.Left</summary>
		public int LeftAdd { get; set; }

		/// <summary>inner.Top - outer.Top</summary>
		public int TopAdd { get; set; }

		/// <summary>outer.Width - inner.Width</summary>
		public int WidthAdd { get; set; }

		/// <summary>outer.Height - inner.Height</summary>
		public int HeightAdd { get; set; }
	}
}
