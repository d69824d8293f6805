/*
 * Declares the Windows calls behind NativeWindowHelper: GetWindowRect for the outer rectangle and
 * DwmGetWindowAttribute for the visible frame, where a nonzero result is read as failure.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
	internal static class NativeMethods
	{
		public const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;

		/// <summary>
		/// Sequential layout keeps the field order of the native RECT.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

		[DllImport("dwmapi.dll")]
		public static extern int DwmGetWindowAttribute(IntPtr hwnd, int dwAttribute, out RECT pvAttribute, int cbAttribute);
	}
}
