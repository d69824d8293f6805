/*
 * xUnit tests that save and restore form and splitter state through FilePairStorage and check what
 * comes back. Each test gets its own temporary file, and every control it makes is listed so
 * Dispose can free them and delete the file. Stored keys are the control's name, a dot and the
 * value's name, such as main.Left. Expected sizes follow from the test form's 300 by 200 size and
 * the system working area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using Xunit;

// Forms and PersistanceHelper.Storage are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Tests
{
	public class WinFormsPersistanceHelperTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName creates the file empty, so a storage that reads it before any write
		/// finds no pairs, as on a first start.
		/// </summary>
		private readonly string path = Path.GetTempFileName();
		private readonly List<Control> controls = new List<Control>();
		/// <summary>
		/// Read once; every size and position expectation below is relative to it.
		/// </summary>
		private static readonly Rectangle workingArea = SystemInformation.WorkingArea;

		public void Dispose()
		{
			controls.ForEach(c => c.Dispose());
			File.Delete(path);
		}

		/// <summary>
		/// Registers the control so Dispose frees it even when an assertion fails.
		/// </summary>
		private T make<T>(T control) where T : Control
		{
			controls.Add(control);
			return control;
		}

		private Form form(FormBorderStyle border = FormBorderStyle.Sizable)
		{
			return make(new Form { Name = "main", FormBorderStyle = border, Size = new Size(300, 200) });
		}

		private SplitContainer split(int width, FixedPanel fixedPanel = FixedPanel.None)
		{
			return make(new SplitContainer { Name = "split", Size = new Size(width, 200), FixedPanel = fixedPanel });
		}

		/// <summary>Writes <paramref name="lines"/> as the stored file and restores <paramref name="c"/> from it.</summary>
		private T restore<T>(T c, RestoreInformation info, params string[] lines) where T : Control
		{
			// Prefixes each line with the control's name, so "Left=10" is written as
			// "main.Left=10".
			File.WriteAllLines(path, lines.Select(l => c.Name + "." + l));
			// A new storage, so the file just written is what gets read.
			WinFormsPersistanceHelper.RestoreState(new FilePairStorage(path), c, info);
			return c;
		}

		[Fact]
		public void FormComesBackAtSavedBounds()
		{
			var saved = new Rectangle(120, 90, 500, 350);
			var storage = new FilePairStorage(path);
			var first = form();
			first.StartPosition = FormStartPosition.Manual;
			// Manual start position lets these bounds hold when the form is shown.
			first.DesktopBounds = saved;
			first.Show();
			WinFormsPersistanceHelper.SaveState(storage, first);

			// The same storage and a fresh one over the file must both give the saved bounds,
			// which checks the in-memory pairs and the written file alike.
			foreach (var reader in new[] { storage, new FilePairStorage(path) })
			{
				var restored = form();
				WinFormsPersistanceHelper.RestoreState(reader, restored);
				restored.Show();
				Assert.Equal(saved, restored.DesktopBounds);
			}

			// A child form's location is not stored; it keeps its own, even when its window is made anew.
			var parent = make(new Form { IsMdiContainer = true });
			parent.Show();
			var child = make(new Form { Name = "child", MdiParent = parent, StartPosition = FormStartPosition.Manual, Location = new Point(40, 30) });
			WinFormsPersistanceHelper.RestoreState(storage, child);
			child.Show();
			child.ShowInTaskbar = false;
			Assert.Equal(new Point(40, 30), child.Location);
		}

		[Fact]
		public void SplitterComesBackAtSavedDistance()
		{
			var storage = new FilePairStorage(path);
			var first = split(400);
			first.SplitterDistance = 130;
			WinFormsPersistanceHelper.SaveState(storage, first);

			var restored = split(400);
			WinFormsPersistanceHelper.RestoreState(new FilePairStorage(path), restored);
			Assert.Equal(130, restored.SplitterDistance);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void FirstStartZoomsToShareOfWorkingArea(bool respectWindowRatio)
		{
			var info = new RestoreInformation { SuggestZoomPercent = 50, RespectWindowRatio = respectWindowRatio };
			var zoomed = restore(form(), info);

			if (respectWindowRatio)
			{
				// The 300 by 200 form has ratio 1.5, so a ratio-keeping zoom reaches half of only
				// one axis; comparing to two decimals absorbs integer rounding.
				Assert.True(zoomed.Width == workingArea.Width / 2 || zoomed.Height == workingArea.Height / 2);
				Assert.Equal(1.5, (double)zoomed.Width / zoomed.Height, 2);
			}
			else
			{
				// Without the ratio, each axis is halved on its own, with integer division.
				Assert.Equal(workingArea.Size.Width / 2, zoomed.Width);
				Assert.Equal(workingArea.Size.Height / 2, zoomed.Height);
			}
		}

		[Fact]
		public void FirstStartAppliesSuggestedState()
		{
			// No zoom percent is given, so the suggested state is what a first start applies.
			var info = new RestoreInformation { SuggestState = FormWindowState.Maximized };
			Assert.Equal(FormWindowState.Maximized, restore(form(), info).WindowState);
		}

		[Theory]
		[InlineData(ZoomOrientation.Horizontal)]
		[InlineData(ZoomOrientation.Vertical)]
		public void ZoomFormGrowsOnlyNamedAxes(ZoomOrientation orientation)
		{
			var zoomed = form();
			// The horizontal and vertical percents decide the size; the axis not named keeps 300
			// or 200. On a 1920-pixel-wide working area, a horizontal zoom gives 1152.
			WinFormsPersistanceHelper.ZoomForm(zoomed, new RestoreInformation
			{
				SuggestZoomPercent = 1,
				SuggestZoomPercentHorizontal = 60,
				SuggestZoomPercentVertical = 40,
				ZoomOrientation = orientation,
			});

			var horizontal = orientation == ZoomOrientation.Horizontal;
			Assert.Equal(horizontal ? (int)(workingArea.Width * 0.6) : 300, zoomed.Width);
			Assert.Equal(horizontal ? 200 : (int)(workingArea.Height * 0.4), zoomed.Height);
		}

		[Fact]
		public void OverloadsWithoutStorageUseDefaultStorage()
		{
			// Storage is process-wide, so the previous one is put back in finally.
			var previous = PersistanceHelper.Storage;
			PersistanceHelper.Storage = new FilePairStorage(path);
			try
			{
				var first = form();
				first.StartPosition = FormStartPosition.Manual;
				first.DesktopBounds = new Rectangle(70, 60, 400, 300);
				WinFormsPersistanceHelper.SaveState(first);

				var restored = form();
				WinFormsPersistanceHelper.RestoreState(restored);
				// The value is stored as its invariant text under the form's name.
				Assert.Equal("70", new FilePairStorage(path).GetValue("main.Left"));
				Assert.Equal(first.DesktopBounds, restored.DesktopBounds);
			}
			finally
			{
				PersistanceHelper.Storage = previous;
			}
		}

		[Fact]
		public void PlainControlIsSavedUnderPrefixedNameButNotRestored()
		{
			var storage = new FilePairStorage(path);
			var panel = make(new Panel { Name = "panel", Bounds = new Rectangle(5, 6, 70, 80) });
			WinFormsPersistanceHelper.SaveState(storage, panel, new SaveInformation { AdditionalPrefix = "X" });

			// The prefix goes right after the name, giving keys such as panelX.Left.
			Assert.Equal(new[] { "5", "6", "70", "80" }, new[] { "Left", "Top", "Width", "Height" }.Select(k => storage.GetValue("panelX." + k)));
			// A panel can be saved but not restored.
			Assert.Throws<RalvenorVoyagerWinFormsException>(() => WinFormsPersistanceHelper.RestoreState(storage, panel));
		}

		[Fact]
		public void FormOffWorkingAreaIsCorrected()
		{
			var info = new RestoreInformation { AutoCorrectPositionAndSize = true };
			// A form stored far right of the working area is moved back so its right edge meets
			// the area's.
			var corrected = restore(form(), info, $"Left={workingArea.Right + 500}", "Top=10", "Width=300", "Height=200");
			Assert.Equal(workingArea.Right, corrected.DesktopBounds.Right);

			// Even with no RestoreInformation, negative stored coordinates come back as 0.
			var negative = restore(form(), null, "Left=-50", "Top=-40");
			Assert.Equal(Point.Empty, negative.DesktopLocation);
		}

		[Theory]
		[InlineData(FormWindowState.Maximized)]
		[InlineData(FormWindowState.Minimized)]
		public void StoredStateOpensMaximized(FormWindowState stored)
		{
			// The state is stored as the enum's number; a stored minimized state also opens
			// maximized.
			Assert.Equal(FormWindowState.Maximized, restore(form(), null, "WindowState=" + (int)stored).WindowState);
		}

		[Fact]
		public void FixedBorderFormKeepsItsOwnSize()
		{
			var storage = new FilePairStorage(path);
			WinFormsPersistanceHelper.SaveState(storage, form(FormBorderStyle.FixedDialog));
			// A fixed-border form saves no size.
			Assert.Null(storage.GetValue("main.Width"));

			var restored = restore(form(FormBorderStyle.FixedDialog), null, "Left=10", "Top=10", "Width=600", "Height=500");
			// The stored 600 by 500 is ignored.
			Assert.Equal(new Size(300, 200), restored.Size);
		}

		[Theory]
		[InlineData("abc")]
		[InlineData("100001")]
		public void BadStoredValueReadsAsMissing(string stored)
		{
			var restored = form();
			restored.StartPosition = FormStartPosition.Manual;
			restored.Left = 100;
			// Text that is not a number and a number the restore rejects both read as missing, so
			// Left stays 100.
			Assert.Equal(100, restore(restored, null, "Left=" + stored).Left);
		}

		[Fact]
		public void SizeIsLimitedToWorkingAreaAndZoomMaximum()
		{
			var large = restore(form(), null, "Left=0", "Top=0", $"Width={workingArea.Width + 400}", $"Height={workingArea.Height + 400}");
			// A stored size larger than the working area is cut down to it.
			Assert.Equal(workingArea.Size, large.Size);

			var info = new RestoreInformation { SuggestZoomPercent = 90, MaxZoomPixelHorizontal = 350, MaxZoomPixelVertical = 250 };
			// Ninety percent of the working area is capped at the zoom maximums.
			Assert.Equal(new Size(350, 250), restore(form(), info).Size);
		}

		/// <summary>
		/// All cases use an 800-pixel container: 25 percent gives 200 when percentages are allowed,
		/// otherwise the stored 100 is used; with Panel2 fixed, a stored 100 gives 700, that is 800
		/// less 100; and 5000 is pulled back to 770.
		/// </summary>
		[Theory]
		[InlineData(FixedPanel.None, true, 200, "PercentageSplitterDistance=25", "SplitterDistance=100")]
		[InlineData(FixedPanel.None, false, 100, "PercentageSplitterDistance=25", "SplitterDistance=100")]
		[InlineData(FixedPanel.Panel2, true, 700, "RealSplitterDistance=100")]
		[InlineData(FixedPanel.None, true, 770, "SplitterDistance=5000")]
		public void SplitterDistanceRules(FixedPanel fixedPanel, bool allowPercentage, int expected, params string[] stored)
		{
			var info = new RestoreInformation { AllowSplitterPercentageRestore = allowPercentage };
			Assert.Equal(expected, restore(split(800, fixedPanel), info, stored).SplitterDistance);
		}
	}
}
