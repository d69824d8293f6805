using System;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Persistance
{
	/// <summary>
	/// The axes along which a form is zoomed.
	/// </summary>
	[Flags]
	public enum ZoomOrientation
	{
		Horizontal = 1,
		Vertical = 2,
	}
}
