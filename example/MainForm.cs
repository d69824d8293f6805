using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Example
{
	/// <summary>
	/// A window that opens where it was closed, at the size it had, with its splitter where it was.
	/// </summary>
	public class MainForm : Form
	{
		private readonly SplitContainer splitContainer = new SplitContainer { Name = "mainSplitContainer", Dock = DockStyle.Fill };

		public MainForm()
		{
			Name = "mainForm";
			Text = "Persistance example";
			Controls.Add(splitContainer);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// On a first start nothing is stored, and the window grows to 60 percent of the working area.
			WinFormsPersistanceHelper.RestoreState(this, new RestoreInformation { SuggestZoomPercent = 60, AutoCorrectPositionAndSize = true });
			WinFormsPersistanceHelper.RestoreState(splitContainer);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			WinFormsPersistanceHelper.SaveState(this);
			WinFormsPersistanceHelper.SaveState(splitContainer);
			base.OnFormClosing(e);
		}

		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
