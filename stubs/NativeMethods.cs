// Stand-in for Windows' user32 GetWindowRect and dwmapi DwmGetWindowAttribute, which Mono lacks: it answers from the
// bounds of the control behind the handle, as a desktop with no compositor border would.
using System;
using System.Windows.Forms;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
	internal static class NativeMethods
	{
		public const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;

		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		public static bool GetWindowRect(IntPtr hWnd, out RECT lpRect)
		{
			lpRect = default;
			var control = Control.FromHandle(hWnd);
			if (control == null)
			{
				return false;
			}

			var bounds = control.Bounds;
			lpRect = new RECT { Left = bounds.Left, Top = bounds.Top, Right = bounds.Right, Bottom = bounds.Bottom };
			return true;
		}

		public static int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out RECT pvAttribute, int cbAttribute)
		{
			pvAttribute = default;
			// E_INVALIDARG for anything but the frame bounds of a known window.
			return dwAttribute == DWMWA_EXTENDED_FRAME_BOUNDS && GetWindowRect(hwnd, out pvAttribute) ? 0 : unchecked((int)0x80070057);
		}
	}
}
