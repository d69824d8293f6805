using System.Windows.Forms;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Persistance
{
	/// <summary>
	/// Information for restoring the state of a control.
	/// </summary>
	public class RestoreInformation
	{
		/// <summary>
		/// On a first start, the share of the working area in percent that the form grows to.
		/// </summary>
		public int SuggestZoomPercent { get; set; }

		/// <summary>
		/// The horizontal share in percent used by <see cref="WinFormsPersistanceHelper.ZoomForm"/> without <see cref="RespectWindowRatio"/>.
		/// </summary>
		public int SuggestZoomPercentHorizontal { get; set; }

		/// <summary>
		/// The vertical share in percent used by <see cref="WinFormsPersistanceHelper.ZoomForm"/> without <see cref="RespectWindowRatio"/>.
		/// </summary>
		public int SuggestZoomPercentVertical { get; set; }

		/// <summary>
		/// The largest width a zoom gives, in pixels; 0 or less is no limit.
		/// </summary>
		public int MaxZoomPixelHorizontal { get; set; }

		/// <summary>
		/// The largest height a zoom gives, in pixels; 0 or less is no limit.
		/// </summary>
		public int MaxZoomPixelVertical { get; set; }

		/// <summary>
		/// On a first start, the window state applied when no zoom is asked.
		/// </summary>
		public FormWindowState SuggestState { get; set; }

		/// <summary>
		/// The axes along which a zoom grows the form.
		/// </summary>
		public ZoomOrientation ZoomOrientation { get; set; } = ZoomOrientation.Horizontal | ZoomOrientation.Vertical;

		/// <summary>
		/// Whether a zoom keeps the form's ratio of width to height.
		/// </summary>
		public bool RespectWindowRatio { get; set; }

		/// <summary>
		/// Whether a form restored off the working area is moved back onto it.
		/// </summary>
		public bool AutoCorrectPositionAndSize { get; set; }

		/// <summary>
		/// Whether negative coordinates of a restored form become 0.
		/// </summary>
		public bool SetNegativeCoordinatesToZero { get; set; } = true;

		/// <summary>
		/// Whether a splitter is restored from its stored percentage first.
		/// </summary>
		public bool AllowSplitterPercentageRestore { get; set; } = true;
	}
}
