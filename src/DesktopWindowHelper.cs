using System.Drawing;
using System.Windows.Forms;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Common
{
	/// <summary>
	/// Reads and places the visible frame of a <see cref="Form"/> in desktop coordinates.
	/// </summary>
	public static class DesktopWindowHelper
	{
		/// <summary>
		/// The visible frame: the desktop bounds less the current <see cref="InnerOuterAdjustment"/>.
		/// </summary>
		public static Rectangle GetDesktopBounds(Form form)
		{
			var bounds = form.DesktopBounds;
			var adjustment = NativeWindowHelper.GetInnerOuterAdjust(form.Handle);
			return new Rectangle(bounds.X + adjustment.LeftAdd, bounds.Y + adjustment.TopAdd, bounds.Width - adjustment.WidthAdd, bounds.Height - adjustment.HeightAdd);
		}

		public static Point GetDesktopLocation(Form form)
		{
			return GetDesktopBounds(form).Location;
		}

		public static int GetDesktopWidth(Form form)
		{
			return GetDesktopBounds(form).Width;
		}

		public static int GetDesktopHeight(Form form)
		{
			return GetDesktopBounds(form).Height;
		}

		/// <summary>
		/// Places the form so that its visible frame lands on <paramref name="bounds"/>.
		/// </summary>
		public static void SetDesktopBounds(Form form, Rectangle bounds, InnerOuterAdjustment adjustment)
		{
			// Without Manual a form that is not shown yet opens at its default place.
			form.StartPosition = FormStartPosition.Manual;
			form.DesktopBounds = new Rectangle(bounds.X - adjustment.LeftAdd, bounds.Y - adjustment.TopAdd, bounds.Width + adjustment.WidthAdd, bounds.Height + adjustment.HeightAdd);
		}

		public static void SetDesktopLocation(Form form, Point location, InnerOuterAdjustment adjustment)
		{
			form.StartPosition = FormStartPosition.Manual;
			form.DesktopLocation = new Point(location.X - adjustment.LeftAdd, location.Y - adjustment.TopAdd);
		}

		public static void SetDesktopLocationX(Form form, int x, InnerOuterAdjustment adjustment)
		{
			SetDesktopLocation(form, new Point(x, form.DesktopLocation.Y + adjustment.TopAdd), adjustment);
		}

		public static void SetDesktopLocationY(Form form, int y, InnerOuterAdjustment adjustment)
		{
			SetDesktopLocation(form, new Point(form.DesktopLocation.X + adjustment.LeftAdd, y), adjustment);
		}

		public static void SetDesktopSize(Form form, Size size, InnerOuterAdjustment adjustment)
		{
			form.Size = new Size(size.Width + adjustment.WidthAdd, size.Height + adjustment.HeightAdd);
		}

		public static void SetDesktopWidth(Form form, int width, InnerOuterAdjustment adjustment)
		{
			form.Width = width + adjustment.WidthAdd;
		}

		public static void SetDesktopHeight(Form form, int height, InnerOuterAdjustment adjustment)
		{
			form.Height = height + adjustment.HeightAdd;
		}
	}
}
