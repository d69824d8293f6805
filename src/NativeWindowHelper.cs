using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
	/// <summary>
	/// Reads a window's outer rectangle and its visible frame.
	/// </summary>
	public static class NativeWindowHelper
	{
		/// <summary>
		/// The visible frame of the window in screen coordinates, without invisible resize borders.
		/// </summary>
		/// <param name="handle">The window handle.</param>
		public static Rectangle GetInnerWindowRectangle(IntPtr handle)
		{
			if (NativeMethods.DwmGetWindowAttribute(handle, NativeMethods.DWMWA_EXTENDED_FRAME_BOUNDS, out var rect, Marshal.SizeOf(typeof(NativeMethods.RECT))) != 0)
			{
				NativeMethods.GetWindowRect(handle, out rect);
			}

			return toRectangle(rect);
		}

		/// <summary>
		/// The difference between the outer rectangle of the window and its visible frame.
		/// </summary>
		/// <param name="handle">The window handle.</param>
		public static InnerOuterAdjustment GetInnerOuterAdjust(IntPtr handle)
		{
			if (!NativeMethods.GetWindowRect(handle, out var outerRect))
			{
				return new InnerOuterAdjustment();
			}

			var outer = toRectangle(outerRect);
			var inner = GetInnerWindowRectangle(handle);
			return new InnerOuterAdjustment
			{
				LeftAdd = inner.Left - outer.Left,
				TopAdd = inner.Top - outer.Top,
				WidthAdd = outer.Width - inner.Width,
				HeightAdd = outer.Height - inner.Height,
			};
		}

		private static Rectangle toRectangle(NativeMethods.RECT rect)
		{
			return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
		}
	}
}
