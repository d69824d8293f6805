/*
 * Saves a Windows Forms control's placement into an IPersistentPairStorage as string-keyed pairs
 * and later reads it back to re-apply it. Forms persist desktop bounds, window state and a border
 * adjustment; SplitContainers persist their splitter position in three forms; other controls only
 * persist their bounds. Reading goes through checkRestoreInt32 and checkRestoreDouble, which drop
 * missing, unparsable or out-of-range values. Writing goes through TrySaveIntValue and
 * TrySaveDoubleValue, which skip values outside ±100000. Keys are the control's Name plus a
 * suffix, so a restore only finds values that were saved under the same Name.
 */
using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Persistance
{
	/// <summary>
	/// Helper class for persisting and restoring window and splitter positions
	/// </summary>
	public static class WinFormsPersistanceHelper
	{
		/// <summary>
		/// Saves the state of <paramref name="c"/>. Will save different states for different types of <paramref name="c"/>.
		/// </summary>
		/// <param name="c">The control of which the state should be persisted.</param>
		public static void SaveState(Control c)
		{
			// Uses the shared PersistanceHelper.Storage with no extra key suffix; the other
			// convenience overloads pass the same storage.
			SaveState(PersistanceHelper.Storage, c, info: null);
		}

		/// <summary>
		/// Saves the state of <paramref name="c"/>. Will save different states for different types of <paramref name="c"/>.
		/// </summary>
		/// <param name="c">The control of which the state should be persisted.</param>
		/// <param name="info">The info needed for restoring the state.</param>
		public static void SaveState(Control c, SaveInformation info)
		{
			SaveState(PersistanceHelper.Storage, c, info);
		}

		/// <summary>
		/// Saves the state of <paramref name="c"/>. Will save different states for different types of <paramref name="c"/>.
		/// </summary>
		/// <param name="storage">The storage to write to.</param>
		/// <param name="c">The control of which the state should be persisted.</param>
		/// <param name="info">The info needed for restoring the state.</param>
		public static void SaveState(IPersistentPairStorage storage, Control c, SaveInformation info = null)
		{
			// A null storage, a null control or a disposed control makes the call a silent no-op.
			if (storage != null && c != null && !c.IsDisposed)
			{
				// An ObjectDisposedException thrown while the control's properties are being read
				// ends the save quietly, keeping whatever keys were already written.
				try
				{
					// first take into account the name of the control, to be able to distinguish multiple controls.
					var name = c.Name;
					// The AdditionalPrefix text is appended after the control name, so Name "grid"
					// with "_A" gives keys such as "grid_A.Left".
					if(!String.IsNullOrEmpty(info?.AdditionalPrefix))
					{
						name += info.AdditionalPrefix;
					}

					// try handle the specific controls

					// handling forms
					if (c is Form fo)
                    {
						// Forms return here, so the generic bounds keys below are never written
						// for a Form; the Form overload writes its own keys from c.Name.
						saveState(storage, fo);
						return;
                    }

					// Handling containers
					TrySaveIntValue(storage, name + ".Left", c.Left);
					TrySaveIntValue(storage, name + ".Top", c.Top);
					TrySaveIntValue(storage, name + ".Width", c.Width);
					TrySaveIntValue(storage, name + ".Height", c.Height);

					// handle inner controls
					if (c is SplitContainer sc)
					{
						// A SplitContainer also writes its splitter keys, which are built from
						// c.Name and not from the suffixed name.
						saveState(storage, sc);
						return;
					}
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		/// <summary>
		/// Restores the state of <paramref name="c"/>. Will restore different states for different types of <paramref name="c"/>.
		/// </summary>
		/// <param name="c">The control of which the state should be restored.</param>
		public static RestoreResult RestoreState(Control c)
		{
			// Delegates to the overload that takes RestoreInformation, with no restore hints.
			return RestoreState(c, info: null);
		}

		/// <summary>
		/// Restores the state of <paramref name="c"/>. Will restore different states for different types of <paramref name="c"/>.
		/// </summary>
		/// <param name="c">The control of which the state should be restored.</param>
		/// <param name="info">The info needed for restoring the state.</param>
		public static RestoreResult RestoreState(Control c, RestoreInformation info)
		{
			return RestoreState(PersistanceHelper.Storage, c, info);
		}

		/// <summary>
		/// Restores the state of <paramref name="c"/>. Will restore different states for different types of <paramref name="c"/>.
		/// </summary>
		/// <param name="storage">The storage to read from.</param>
		/// <param name="c">The control of which the state should be restored.</param>
		/// <param name="info">The info needed for restoring the state.</param>
		public static RestoreResult RestoreState(IPersistentPairStorage storage, Control c, RestoreInformation info = null)
		{
			// The same guard as in SaveState, but the caller receives RestoreResult.Empty instead
			// of nothing.
			if (storage == null || c == null || c.IsDisposed)
			{
				return RestoreResult.Empty;
			}

			try
			{
				// Only Form and SplitContainer can be restored, even though SaveState also writes
				// bounds for other controls.
				switch (c)
				{
					// handling forms
					case Form fo:
						// restore state of the form
						return restoreState(storage, fo, info);
					case SplitContainer sc:
						restoreState(storage, sc, info);
						// Splitter restores never move a window, so no form flags are reported.
						return RestoreResult.Empty;
				}

				// This exception is not caught below, so passing any other control type reaches
				// the caller.
				throw new RalvenorVoyagerWinFormsException($"Trying to restore the state of an unknown control type: '{c.GetType()}'.");
			}
			catch (ObjectDisposedException)
			{
				// Disposal during the restore leaves whatever was applied so far and reports
				// nothing.
				return RestoreResult.Empty;
			}
		}

		/// <summary>
		/// Reads a key and returns an int only if it exists, parses, lies within ±100000 and passes
		/// the optional validator; any failure gives null. For example, "250000" parses but is out
		/// of range and yields null.
		/// </summary>
		private static int? checkRestoreInt32(IPersistentPairStorage storage, string key, Func<int,bool> validator = null)
		{
			if (storage == null)
			{
				return null;
			}

			var res = PersistanceHelper.RestoreValue(storage, key, null);
			if (res == null)
			{
				return null;
			}

			// The stored object is turned into text first, so both boxed ints and strings are
			// accepted.
			if (!int.TryParse(res.ToString(), out var retInt) || !IsPersistableInt(retInt))
			{
				return null;
			}

			// The validator lets callers add rules such as "greater than zero" on top of the
			// shared range.
			if (validator != null)
			{
				if(!validator(retInt))
					return null;
			}

			return retInt;
		}

		/// <summary>
		/// The double counterpart of checkRestoreInt32, with the same null-on-any-failure contract.
		/// </summary>
		private static double? checkRestoreDouble(IPersistentPairStorage storage, string key, Func<double, bool> validator = null)
		{
			if (storage == null)
			{
				return null;
			}

			var res = PersistanceHelper.RestoreValue(storage, key, null);
			if (res == null)
			{
				return null;
			}

			// Parsing uses the invariant culture to match TrySaveDoubleValue, so "37.5" reads back
			// as 37.5 on any system locale.
			if (!double.TryParse(res.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var retDouble) || !IsPersistableDouble(retDouble))
			{
				return null;
			}

			if (validator != null)
			{
				if(!validator(retDouble))
					return null;
			}

			return retDouble;
		}

		/// <summary>
		/// The shared range for every persisted number, applied on both save and restore.
		/// </summary>
		private const int PersistedIntMinimum = -100000;
		private const int PersistedIntMaximum = 100000;
		private const double PersistedDoubleMinimum = -100000;
		private const double PersistedDoubleMaximum = 100000;

		private static bool IsPersistableInt(int value)
		{
			return value >= PersistedIntMinimum && value <= PersistedIntMaximum;
		}

		private static bool IsPersistableDouble(double value)
		{
			// Doubles must also be finite numbers; NaN and infinities never count as persistable.
			return value >= PersistedDoubleMinimum && value <= PersistedDoubleMaximum && !double.IsNaN(value) && !double.IsInfinity(value);
		}

		/// <summary>
		/// Writes an int only when it is in range; an out-of-range value leaves any previously
		/// stored value for that key untouched.
		/// </summary>
		private static void TrySaveIntValue(IPersistentPairStorage storage, string key, int value)
		{
			if (storage == null)
			{
				return;
			}

			if (!IsPersistableInt(value))
			{
				// Skipped values are only traced as warnings and not reported to the caller.
				System.Diagnostics.Trace.TraceWarning("Skipping persistence for key '{0}' because integer value '{1}' is outside the allowed range.", key, value);
				return;
			}

			PersistanceHelper.SaveValue(storage, key, value);
		}

		/// <summary>
		/// The double counterpart of TrySaveIntValue.
		/// </summary>
		private static void TrySaveDoubleValue(IPersistentPairStorage storage, string key, double value)
		{
			if (storage == null)
			{
				return;
			}

			if (!IsPersistableDouble(value))
			{
				System.Diagnostics.Trace.TraceWarning("Skipping persistence for key '{0}' because floating-point value '{1}' is outside the allowed range.", key, value);
				return;
			}

			// The value is written as invariant-culture text, so 37.5 is stored as "37.5" and
			// never as "37,5".
			PersistanceHelper.SaveValue(storage, key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

        /// <summary>
		/// Limits the specified <paramref name="width"/> by the restore information <paramref name="info" />.
		/// </summary>
		/// <param name="width">The width to limit.</param>
		/// <param name="info">The restore info used for limitation.</param>
		/// <returns>The limited width.</returns>
		private static int limitWidth(int width, RestoreInformation info)
		{
			// A positive MaxZoomPixelHorizontal caps the width, e.g. 2000 with a cap of 1600 gives
			// 1600; zero, a negative cap or a null info leaves the width as is.
			var ret = info != null && info.MaxZoomPixelHorizontal > 0 
						? Math.Min(width, info.MaxZoomPixelHorizontal) 
						: width;

			System.Diagnostics.Trace.TraceInformation("Limiting width '{0}' to width '{1}'.", width, ret);
			return ret;
		}

		/// <summary>
		/// Limits the specified <paramref name="height"/> by the restore information <paramref name="info" />.
		/// </summary>
		/// <param name="height">The height to limit.</param>
		/// <param name="info">The restore info used for limitation.</param>
		/// <returns>The limited height.</returns>
		private static int limitHeight(int height, RestoreInformation info)
		{
			// Same rule as limitWidth, using MaxZoomPixelVertical.
			var ret = info != null && info.MaxZoomPixelVertical > 0 
						? Math.Min(height, info.MaxZoomPixelVertical) 
						: height;

			System.Diagnostics.Trace.TraceInformation("Limiting height '{0}' to height '{1}'.", height, ret);
			return ret;
		}

		/// <summary>
		/// Saves the state of a <see cref="Form" />.
		/// </summary>
		/// <param name="storage">The storage to write to.</param>
		/// <param name="c">The <see cref="Control" />.</param>
		private static void saveState(IPersistentPairStorage storage, Form c)
		{
            // Form keys use the plain Name, so two forms with the same Name share and overwrite
            // each other's values.
            var name = c.Name;

            // Live desktop bounds and the border adjustment are written only for a Normal window;
            // in Maximized or Minimized state the earlier Normal values stay in storage.
            if (c.WindowState == FormWindowState.Normal)
            {
                // x and y
                var desktopBounds = DesktopWindowHelper.GetDesktopBounds(c);
                TrySaveIntValue(storage, name + ".Left", desktopBounds.X);
                TrySaveIntValue(storage, name + ".Top", desktopBounds.Y);
                // Size is stored only for resizable border styles, because other forms are not
                // resized on restore.
                if (c.FormBorderStyle == FormBorderStyle.Sizable || c.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    TrySaveIntValue(storage, name + ".Width", desktopBounds.Width);
                    TrySaveIntValue(storage, name + ".Height", desktopBounds.Height);
                }

                // The adjustment is the difference between the inner and outer window rectangles
                // read from the native handle, and restoreState passes it back when positioning.
                var sizingAdjustment = NativeWindowHelper.GetInnerOuterAdjust(c.Handle);
                TrySaveIntValue(storage, name + ".AddLeft", sizingAdjustment.LeftAdd);
                TrySaveIntValue(storage, name + ".AddTop", sizingAdjustment.TopAdd);
                TrySaveIntValue(storage, name + ".AddWidth", sizingAdjustment.WidthAdd);
                TrySaveIntValue(storage, name + ".AddHeight", sizingAdjustment.HeightAdd);
            }

            // RestoreBounds is written in every window state, again with size only for resizable
            // borders.
            TrySaveIntValue(storage, name + ".RestoreBounds.Left", c.RestoreBounds.Left);
            TrySaveIntValue(storage, name + ".RestoreBounds.Top", c.RestoreBounds.Top);
            if (c.FormBorderStyle == FormBorderStyle.Sizable || c.FormBorderStyle == FormBorderStyle.SizableToolWindow)
            {
                TrySaveIntValue(storage, name + ".RestoreBounds.Width", c.RestoreBounds.Width);
                TrySaveIntValue(storage, name + ".RestoreBounds.Height", c.RestoreBounds.Height);
            }

            // The state is stored as its integer enum value and checked with Enum.IsDefined on
            // restore.
            TrySaveIntValue(storage, name + ".WindowState", Convert.ToInt32(c.WindowState));
        }

		/// <summary>
		/// Restores the state of a <see cref="Form" />.
		/// </summary>
		/// <param name="storage">The storage to read from.</param>
		/// <param name="c">The <see cref="Control" />.</param>
		/// <param name="info">The restore information.</param>
		private static RestoreResult restoreState(IPersistentPairStorage storage, Form c, RestoreInformation info)
		{
			// The result starts with DidMoveForm false and is set only when a position or window
			// state is applied; a size-only restore leaves it false.
			var ret = new RestoreResult();

			// set start position
			var startPositionManual = !c.TopLevel || c.ParentForm != null;
			// A child or owned form does not read its saved Left and Top and is later switched to
			// manual start position; didApplyPersistentState records whether anything stored was
			// used, which decides whether the suggestion hints apply.
			var didApplyPersistentState = false;

			var name = c.Name;
			// Missing adjustment keys default to 0, so a form saved without them is positioned
			// without border compensation.
			var sizingAdjustment = new InnerOuterAdjustment()
            {
                LeftAdd = checkRestoreInt32(storage, name + ".AddLeft") ?? 0,
                TopAdd = checkRestoreInt32(storage, name + ".AddTop") ?? 0,
                WidthAdd = checkRestoreInt32(storage, name + ".AddWidth") ?? 0,
                HeightAdd = checkRestoreInt32(storage, name + ".AddHeight") ?? 0,
            };

            // Each coordinate stays null unless it was read and valid; the cascade below consumes
            // them and nulls the ones already applied.
            int? left = null;
			int? top = null;
			int? width = null;
			int? height = null;
			if (startPositionManual == false)
			{
				left = checkRestoreInt32(storage, name + ".Left");
				top = checkRestoreInt32(storage, name + ".Top");
            }

			// Width and height must be positive and are read only for resizable border styles,
			// matching what saveState writes.
			if (c.FormBorderStyle == FormBorderStyle.Sizable || c.FormBorderStyle == FormBorderStyle.SizableToolWindow)
			{
				width = checkRestoreInt32(storage, name + ".Width", i => i > 0);
				height = checkRestoreInt32(storage, name + ".Height", i => i > 0);
			}

			var horizontalSizeApplied = false;
			var verticalSizeApplied = false;

			// The cascade tries the most complete call first: all four values set the bounds in
			// one call and clear every local so none of the later branches run again.
			if (left != null && top!= null && width != null && height != null)
			{
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopBounds(c, new System.Drawing.Rectangle(left.Value, top.Value, width.Value, height.Value), sizingAdjustment);
				ret.DidMoveForm = true;
				left = null;
				top = null;
				width = null;
				height = null;
				horizontalSizeApplied = true;
				verticalSizeApplied = true;
			}

            // Without a full rectangle, a complete location is applied next.
            if (left != null && top != null)
            {
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopLocation(c, new System.Drawing.Point(left.Value, top.Value), sizingAdjustment);
				ret.DidMoveForm = true;
				left = null;
				top = null;
			}

			// A lone coordinate is applied by itself; only one of these two can be non-null once
			// the pair branch has run.
			if (left != null)
			{
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopLocationX(c, left.Value, sizingAdjustment);
				ret.DidMoveForm = true;
			}

			if (top != null)
			{
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopLocationY(c, top.Value, sizingAdjustment);
				ret.DidMoveForm = true;
			}

			// Size is handled the same way: the pair first, then a single axis.
			if (width != null && height != null)
			{
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopSize(c, new System.Drawing.Size(width.Value, height.Value), sizingAdjustment);
				width = null;
				height = null;
				horizontalSizeApplied = true;
				verticalSizeApplied = true;
			}

			if (width != null)
			{
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopWidth(c, width.Value, sizingAdjustment);
				horizontalSizeApplied = true;
			}

			if (height != null)
			{
				didApplyPersistentState = true;
				DesktopWindowHelper.SetDesktopHeight(c, height.Value, sizingAdjustment);
				verticalSizeApplied = true;
			}

			// A width applied from storage may not exceed the current screen's working width plus
			// the border adjustment; e.g. 2500 on a 1920 wide area with WidthAdd 16 becomes 1936,
			// further capped by limitWidth.
			if (horizontalSizeApplied)
			{
				var screen = Screen.FromControl(c);
				var workingAreaWidth = screen.WorkingArea.Width;
				if (DesktopWindowHelper.GetDesktopWidth(c) > workingAreaWidth + sizingAdjustment.WidthAdd)
				{
					DesktopWindowHelper.SetDesktopWidth(c, limitWidth(workingAreaWidth + sizingAdjustment.WidthAdd, info), sizingAdjustment);
				}
			}

			// The same screen limit for height, using HeightAdd and limitHeight.
			if (verticalSizeApplied)
			{
				var screen = Screen.FromControl(c);
				var workingAreaHeight = screen.WorkingArea.Height;
				if (DesktopWindowHelper.GetDesktopHeight(c) > workingAreaHeight + sizingAdjustment.HeightAdd)
				{
					DesktopWindowHelper.SetDesktopHeight(c, limitHeight(workingAreaHeight + sizingAdjustment.HeightAdd, info), sizingAdjustment);
				}
			}

			var didRestoreToMaximized = false;
			// Values that are not FormWindowState members are rejected, so a corrupt entry is
			// treated as missing.
			var windowState = checkRestoreInt32(storage, name + ".WindowState", i => Enum.IsDefined(typeof(FormWindowState), i));
			if (windowState != null)
			{
				didApplyPersistentState = true;
				var state = (FormWindowState) windowState.Value;
				// A changed state is applied only if it is not Minimized, and manual start
				// position keeps Windows from moving the form afterwards.
				if (state != c.WindowState && state != FormWindowState.Minimized)
				{
					ret.DidMoveForm = true;
					c.StartPosition = FormStartPosition.Manual;
					c.WindowState = state;
                }

                // A stored Minimized state makes the form Maximized, and a stored Maximized state
                // skips the size and position corrections at the end.
                switch (state)
                {
					case FormWindowState.Minimized:
						c.WindowState = FormWindowState.Maximized;
						break;
					case FormWindowState.Maximized:
						didRestoreToMaximized = true;
						break;
					case FormWindowState.Normal:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
            }

			// The suggestion hints in info apply only when no stored value was used, e.g. on the
			// first start.
			if (didApplyPersistentState == false)
			{
				// A zoom suggestion applies only to a Normal suggested state; other suggested
				// states are handled in the else branch.
				if (info != null && info.SuggestZoomPercent > 0 && info.SuggestState == FormWindowState.Normal)
				{
					if (info.RespectWindowRatio)
					{
						var zoom = info.SuggestZoomPercent / 100.0;
						var screenSize = SystemInformation.WorkingArea.Size;

						int newWidth, newHeight;
						// Both divisions are integer divisions, picking the axis with fewer whole
						// fits. With a 1920x1040 area and an 800x600 form, 2 < 1 is false, so at
						// 80% zoom height becomes 832 and width 800*832/600 = 1109.
						if (screenSize.Width / c.Width < screenSize.Height / c.Height)
						{
							newWidth = (int)(screenSize.Width * zoom);

							var widthFactor = (double)newWidth / c.Width;
							newHeight = (int)(widthFactor * c.Height);
                        }
						else
						{
							newHeight = (int)(screenSize.Height * zoom);

							var heightFactor = (double)newHeight / c.Height;
							newWidth = (int)(heightFactor * c.Width);
						}

						// The window only grows, and only when both new dimensions exceed the
						// current ones; each axis is then applied if its ZoomOrientation flag is
						// set.
						if (newWidth > c.Width && newHeight > c.Height)
						{
							if ((info.ZoomOrientation & ZoomOrientation.Horizontal) != 0)
							{
								c.Width = limitWidth(newWidth, info);
							}

							if ((info.ZoomOrientation & ZoomOrientation.Vertical) != 0)
							{
								c.Height = limitHeight(newHeight, info);
							}
						}
					}
					else
					{
						// Without ratio, both axes use the same percentage of the working area,
						// e.g. 80% of 1920x1040 gives 1536x832.
						var zoom = info.SuggestZoomPercent / 100.0;
						var screenSize = SystemInformation.WorkingArea.Size;
						var newWidth = (int)(screenSize.Width * zoom);
						var newHeight = (int)(screenSize.Height * zoom);
						if (newWidth > c.Width && newHeight > c.Height)
						{
							if ((info.ZoomOrientation & ZoomOrientation.Horizontal) != 0)
							{
								c.Width = limitWidth(newWidth, info);
							}

							if ((info.ZoomOrientation & ZoomOrientation.Vertical) != 0)
							{
								c.Height = limitHeight(newHeight, info);
							}
						}
					}
				}
				else
				{
					// A non-Normal suggestion such as Maximized is set directly, counts as
					// applied, and clears the manual start position flag.
					if (info != null && info.SuggestState != FormWindowState.Normal)
					{
						c.WindowState = info.SuggestState;
						didApplyPersistentState = true;
						startPositionManual = false;
					}
				}
			}

			// The corrections below are skipped for a restored Maximized window, since the system
			// sizes it.
			if (!didRestoreToMaximized)
			{
				// The screen is chosen by the form's desktop location, so the limits follow the
				// monitor the window now sits on.
				var screen = Screen.FromPoint(DesktopWindowHelper.GetDesktopLocation(c));
				if (c.Height > screen.WorkingArea.Height + sizingAdjustment.HeightAdd)
					c.Height = screen.WorkingArea.Height + sizingAdjustment.HeightAdd;
				if (c.Width > screen.WorkingArea.Width + sizingAdjustment.WidthAdd)
					c.Width = screen.WorkingArea.Width + sizingAdjustment.WidthAdd;

				// When info is null this clamp is on by default; only an explicit false in
				// SetNegativeCoordinatesToZero allows negative positions.
				if (info?.SetNegativeCoordinatesToZero ?? true)
				{
					c.Left = Math.Max(0, c.Left);
					c.Top = Math.Max(0, c.Top);
				}

				// Child or owned forms get a manual start position so the values set here are not
				// replaced by a default placement.
				if (startPositionManual)
				{
					c.StartPosition = FormStartPosition.Manual;
				}


				// Auto-correction runs only when stored or suggested state was applied and info
				// turns it on; it is off when info is null.
				if (didApplyPersistentState && (info?.AutoCorrectPositionAndSize ?? false))
				{
					// The target screen comes from the inner window rectangle's top-left corner,
					// and desktopBounds is taken once, so every check below compares the position
					// from before any correction.
					var screenFromBoundingBox = Screen.FromPoint(NativeWindowHelper.GetInnerWindowRectangle(c.Handle).Location);

					var desktopBounds = DesktopWindowHelper.GetDesktopBounds(c);
					if (desktopBounds.Left >= screenFromBoundingBox.WorkingArea.Right)
					{
						DesktopWindowHelper.SetDesktopLocationX(c, screenFromBoundingBox.WorkingArea.Right - c.Width, sizingAdjustment);
					}

					if (desktopBounds.Top >= screenFromBoundingBox.WorkingArea.Bottom)
					{
						DesktopWindowHelper.SetDesktopLocationY(c, screenFromBoundingBox.WorkingArea.Bottom - c.Height, sizingAdjustment);
					}

					if (desktopBounds.Right <= screenFromBoundingBox.WorkingArea.Left)
					{
						DesktopWindowHelper.SetDesktopLocationX(c, screenFromBoundingBox.WorkingArea.Left, sizingAdjustment);
					}

					if (desktopBounds.Bottom <= screenFromBoundingBox.WorkingArea.Top)
					{
						DesktopWindowHelper.SetDesktopLocationY(c, screenFromBoundingBox.WorkingArea.Top, sizingAdjustment);
					}

					if (desktopBounds.Left < screenFromBoundingBox.WorkingArea.Left)
					{
						DesktopWindowHelper.SetDesktopLocationX(c, screenFromBoundingBox.WorkingArea.Left, sizingAdjustment);
					}

					if (desktopBounds.Top < screenFromBoundingBox.WorkingArea.Top)
					{
						DesktopWindowHelper.SetDesktopLocationY(c, screenFromBoundingBox.WorkingArea.Top, sizingAdjustment);
					}

					// These last checks run after the ones above and can override them on the same
					// axis, moving the window back so its right or bottom edge ends at the working
					// area plus the border adjustment.
					if (desktopBounds.Right > screenFromBoundingBox.WorkingArea.Right + sizingAdjustment.WidthAdd)
					{
						DesktopWindowHelper.SetDesktopLocationX(c, screenFromBoundingBox.WorkingArea.Right + sizingAdjustment.WidthAdd - c.Width, sizingAdjustment);
					}

					if (desktopBounds.Bottom > screenFromBoundingBox.WorkingArea.Bottom + sizingAdjustment.HeightAdd)
					{
						DesktopWindowHelper.SetDesktopLocationY(c, screenFromBoundingBox.WorkingArea.Bottom + sizingAdjustment.HeightAdd - c.Height, sizingAdjustment);
					}
				}

				// Repeated because the corrections above can set a negative X or Y, e.g. a window
				// wider than the working area moved to Right minus its width.
				if (info?.SetNegativeCoordinatesToZero ?? true)
				{
					c.Left = Math.Max(0, c.Left);
					c.Top = Math.Max(0, c.Top);
				}
			}

			return ret;
		}

		/// <summary>
		/// Zooms the specified <paramref name="c"/>.
		/// </summary>
		/// <param name="c">The window.</param>
		/// <param name="info">The info for the transformation.</param>
		public static void ZoomForm(Form c, RestoreInformation info)
		{
			// Unlike restoreState, this applies the suggestion hints unconditionally, without
			// looking at storage.
			System.Diagnostics.Trace.TraceInformation("Entering ZoomForm for control '{0}'.", c);
			if (info != null && info.SuggestZoomPercent > 0 && info.SuggestState == FormWindowState.Normal)
			{
				System.Diagnostics.Trace.TraceInformation("About to perform zoom routines.");
				if (info.RespectWindowRatio)
				{
					System.Diagnostics.Trace.TraceInformation("Respecting window ratio.");
					var zoom = info.SuggestZoomPercent / 100.0;
					var screenSize = SystemInformation.WorkingArea.Size;

					int newWidth, newHeight;
					if (screenSize.Width / c.Width < screenSize.Height / c.Height)
					{
						newWidth = (int)(screenSize.Width * zoom);

						var widthFactor = (double)newWidth / c.Width;
						newHeight = (int)(widthFactor * c.Height);
					}
					else
					{
						newHeight = (int)(screenSize.Height * zoom);

						var heightFactor = (double)newHeight / c.Height;
						newWidth = (int)(heightFactor * c.Width);
					}

					// Here each axis grows on its own when its new size is larger and its flag is
					// set, instead of requiring both to grow as in restoreState.
					if (newWidth > c.Width && info.ZoomOrientation.HasFlag(ZoomOrientation.Horizontal))
					{
						c.Width = limitWidth(newWidth, info);
						System.Diagnostics.Trace.TraceInformation("Setting width to '{0}'.", c.Width);
					}
					else
					{
						System.Diagnostics.Trace.TraceInformation("NOT setting width, keeping '{0}', because it would make window smaller.", c.Width);
					}

					if (newHeight > c.Height && info.ZoomOrientation.HasFlag(ZoomOrientation.Vertical))
					{
						c.Height = limitHeight(newHeight, info);
						System.Diagnostics.Trace.TraceInformation("Setting height to '{0}'.", c.Height);
					}
					else
					{
						System.Diagnostics.Trace.TraceInformation("NOT setting height, keeping '{0}', because it would make window smaller.", c.Height);
					}
				}
				else
				{
					System.Diagnostics.Trace.TraceInformation("NOT respecting window ratio.");
					// This branch uses the separate horizontal and vertical percentages, not
					// SuggestZoomPercent, which only gates entry above.
					var horizontalZoom = info.SuggestZoomPercentHorizontal / 100.0;
					var verticalZoom = info.SuggestZoomPercentVertical / 100.0;
					var screenSize = SystemInformation.WorkingArea.Size;
					var newWidth = (int)(screenSize.Width * horizontalZoom);
					var newHeight = (int)(screenSize.Height * verticalZoom);
					if (newWidth > c.Width && info.ZoomOrientation.HasFlag(ZoomOrientation.Horizontal))
					{
						c.Width = limitWidth(newWidth, info);
						System.Diagnostics.Trace.TraceInformation("Setting width to '{0}'.", c.Width);
					}
					else
					{
						System.Diagnostics.Trace.TraceInformation("NOT setting width, keeping '{0}', because it would make window smaller.", c.Width);
					}

					if (newHeight > c.Height && info.ZoomOrientation.HasFlag(ZoomOrientation.Vertical))
					{
						c.Height = limitHeight(newHeight, info);
						System.Diagnostics.Trace.TraceInformation("Setting height to '{0}'.", c.Height);
					}
					else
					{
						System.Diagnostics.Trace.TraceInformation("NOT setting height, keeping '{0}', because it would make window smaller.", c.Height);
					}
				}
				System.Diagnostics.Trace.TraceInformation("Leaving ZoomForm for control '{0}'.", c);
			}
			else
			{
				// A non-Normal suggested state is applied as is; a null info or a Normal state
				// with no zoom does nothing.
				if (info != null && info.SuggestState != FormWindowState.Normal)
				{
					System.Diagnostics.Trace.TraceInformation("Just setting window state to '{0}'", info.SuggestState);
					c.WindowState = info.SuggestState;
				}
				else
				{
					System.Diagnostics.Trace.TraceInformation("Leaving ZoomForm for control '{0}' without any action.", c);
				}
            }
		}

		/// <summary>
		/// Saves the state of a <see cref="SplitContainer" />.
		/// </summary>
		/// <param name="storage">The storage to write to.</param>
		/// <param name="c">The <see cref="Control" />.</param>
		private static void saveState(IPersistentPairStorage storage, SplitContainer c)
		{
			// Splitter keys use the plain Name, so equally named containers share values.
			var name = c.Name;

			// Without a valid distance range, e.g. a container too small for its splitter, nothing
			// is saved and older values remain.
			var bounds = GetSplitterDistanceBounds(c);
			if (!bounds.HasValue)
				return;

			var (minimumDistance, maximumDistance) = bounds.Value;
			var totalSpan = GetSplitterSpan(c);
			var distance = c.SplitterDistance;

			// An out-of-range distance is not written, so an older stored value is not replaced by
			// one that could not be set again.
			if (distance < minimumDistance || distance > maximumDistance)
			{
				System.Diagnostics.Trace.TraceWarning("Skipping persistence of splitter distance '{0}' for '{1}' because the value falls outside the allowed range [{2},{3}].", distance, c.Name, minimumDistance, maximumDistance);
				return;
			}

			// Zero is never written, matching the "greater than zero" validator used on restore.
			if (distance > 0)
			{
				TrySaveIntValue(storage, name + ".SplitterDistance", distance);
			}

			// The real distance is measured from the fixed panel's side. With a span of 400, a
			// distance of 100 and Panel2 fixed, it is 300.
			var realDistance = c.FixedPanel != FixedPanel.Panel2 ? distance : totalSpan - distance;
			if (realDistance > 0 && realDistance < totalSpan)
			{
				TrySaveIntValue(storage, name + ".RealSplitterDistance", realDistance);
			}

			// The percentage is relative to the whole span, so the same example stores 25; a zero
			// span gives 0, which is not stored.
			var percentage = totalSpan > 0 ? (double)distance / totalSpan * 100.0 : 0.0;
			if (percentage > 0.0 && percentage <= 100.0)
			{
				TrySaveDoubleValue(storage, name + ".PercentageSplitterDistance", percentage);
			}
		}

		/// <summary>
		/// Restores the state of a <see cref="SplitContainer" />.
		/// </summary>
		/// <param name="storage">The storage to read from.</param>
		/// <param name="c">The <see cref="Control" />.</param>
		/// <param name="info">The restore information.</param>
		private static void restoreState(IPersistentPairStorage storage, SplitContainer c, RestoreInformation info)
		{
			// Each stored value is validated on read, so a missing or invalid key simply drops out
			// of the fallback order below.
			var name = c.Name;

			var desiredSplitterDistance = checkRestoreInt32(storage, name + ".SplitterDistance", value => value > 0);
			var realDistance = checkRestoreInt32(storage, name + ".RealSplitterDistance", value => value > 0);
			var percentageDistance = checkRestoreDouble(storage, name + ".PercentageSplitterDistance", value => value > 0.0 && value <= 100.0);

			var appliedDistance = false;

			// The percentage is tried first unless info forbids it, so the split keeps its
			// proportion when the container size has changed.
			if (percentageDistance.HasValue && (info == null || info.AllowSplitterPercentageRestore))
			{
				appliedDistance = TryRestoreSplitterFromPercentage(c, percentageDistance.Value);
			}

			// Next the raw pixel distance, then the real distance from the fixed panel, each only
			// if the earlier attempt was not applied.
			if (!appliedDistance && desiredSplitterDistance.HasValue)
			{
				appliedDistance = TryApplySplitterDistance(c, desiredSplitterDistance.Value);
			}

			if (!appliedDistance && realDistance.HasValue)
			{
				appliedDistance = TryRestoreSplitterFromRealDistance(c, realDistance.Value);
			}
		}

		/// <summary>
		/// Attempts to restore a <see cref="SplitContainer" /> distance using a percentage value.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="percentage">The percentage value.</param>
		private static bool TryRestoreSplitterFromPercentage(SplitContainer container, double percentage)
		{
			// A span of 0 or 1 pixel cannot hold a splitter, so nothing is tried.
			var span = GetSplitterSpan(container);
			if (span <= 1)
				return false;

			// Rounded to the nearest pixel, e.g. 25% of 601 gives 150.25 and thus 150.
			var desiredDistance = (int)Math.Round(span * (percentage / 100.0));
			return TryApplySplitterDistance(container, desiredDistance);
		}

		/// <summary>
		/// Attempts to restore a <see cref="SplitContainer" /> distance using a persisted real distance value.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="realDistance">The persisted real distance value.</param>
		private static bool TryRestoreSplitterFromRealDistance(SplitContainer container, int realDistance)
		{
			var span = GetSplitterSpan(container);
			// The real distance must lie strictly inside the span to be converted back.
			if (span <= 1 || realDistance <= 0 || realDistance >= span)
				return false;

			// This reverses the save rule: with Panel2 fixed and a span of 500, a stored 300 gives
			// a distance of 200.
			var desiredDistance = container.FixedPanel == FixedPanel.Panel2
								   ? span - realDistance
								   : realDistance;

			return TryApplySplitterDistance(container, desiredDistance);
		}

		/// <summary>
		/// Attempts to apply a specific <see cref="SplitContainer" /> distance while respecting the current container state.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="desiredDistance">The desired distance.</param>
		private static bool TryApplySplitterDistance(SplitContainer container, int desiredDistance)
		{
			// Shared by all three restore paths, so every distance is clamped to the same range
			// before being set.
			var bounds = GetSplitterDistanceBounds(container);
			if (!bounds.HasValue)
				return false;

			var (minimumDistance, maximumDistance) = bounds.Value;
			// Out-of-range values are moved into range instead of rejected, e.g. 900 with bounds
			// 25..370 becomes 370.
			var clampedDistance = Math.Clamp(desiredDistance, minimumDistance, maximumDistance);

			if (clampedDistance < 1)
				return false;

			// An unchanged distance counts as success without touching the control.
			if (clampedDistance == container.SplitterDistance)
				return true;

			// The SplitterDistance setter can still throw ArgumentException, which is traced and
			// reported as failure so the next fallback is tried.
			try
			{
				container.SplitterDistance = clampedDistance;
				return true;
			}
			catch (ArgumentException ex)
			{
				System.Diagnostics.Trace.TraceWarning("Failed to restore splitter distance '{0}' for '{1}': {2}", desiredDistance, container.Name, ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Determines the valid range of values for <see cref="SplitContainer.SplitterDistance" /> while respecting panel sizes and the splitter thickness.
		/// </summary>
		/// <param name="container">The container.</param>
		private static (int Minimum, int Maximum)? GetSplitterDistanceBounds(SplitContainer container)
		{
			// Returns null when no valid distance exists; callers then neither save nor restore.
			var totalSpan = GetSplitterSpan(container);
			if (totalSpan <= 1)
				return null;

			// A negative SplitterWidth is treated as 0.
			var splitterSize = Math.Max(0, container.SplitterWidth);
			var availableSpan = totalSpan - splitterSize;
			if (availableSpan <= 1)
				return null;

			// The distance must leave at least one pixel after the splitter. With a span of 400
			// and a 4 pixel splitter, available is 396 and the maximum 395.
			var maximumDistance = Math.Max(1, availableSpan - 1);

			// Panel minimum sizes are forced into 1..maximum, so 0 or oversized values cannot make
			// the range empty.
			var panel1Minimum = Math.Clamp(container.Panel1MinSize, 1, maximumDistance);
			var panel2Minimum = Math.Clamp(container.Panel2MinSize, 1, maximumDistance);

			var minimumDistance = panel1Minimum;
			// Continuing the example with both minimum sizes at 25, the range is 25..370.
			var allowedMaximum = Math.Max(1, maximumDistance - panel2Minimum);

			// If both panel minimums cannot fit, the range collapses to the midpoint; with
			// minimums of 300 and a maximum of 395, it becomes 197..197.
			if (allowedMaximum < minimumDistance)
			{
				var fallback = Math.Max(1, maximumDistance / 2);
				minimumDistance = fallback;
				allowedMaximum = fallback;
			}

			// Keeps the upper bound between the minimum and the absolute maximum.
			allowedMaximum = Math.Clamp(allowedMaximum, minimumDistance, maximumDistance);

			return allowedMaximum >= 1 ? (minimumDistance, allowedMaximum) : null;
		}

		/// <summary>
		/// Vertical orientation places the panels side by side, so the splitter moves along the
		/// width; otherwise along the height.
		/// </summary>
		private static int GetSplitterSpan(SplitContainer container) => container.Orientation == Orientation.Vertical ? container.Width : container.Height;
	}
}
