using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using Xunit;

namespace Ralvenor.VoyagerLibrary.Core.WinForms.Tests
{
	public class FormPersistanceTests : IDisposable
	{
		private readonly string path = Path.GetTempFileName();

		public void Dispose() => File.Delete(path);

		[Fact]
		public void FormComesBackAtSavedBounds()
		{
			var saved = new Rectangle(120, 90, 500, 350);
			var storage = new FilePairStorage(path);
			using (var form = new Form { Name = "main", StartPosition = FormStartPosition.Manual, DesktopBounds = saved })
			{
				form.Show();
				WinFormsPersistanceHelper.SaveState(storage, form);
			}

			foreach (var reader in new[] { storage, new FilePairStorage(path) })
			{
				using (var restored = new Form { Name = "main" })
				{
					WinFormsPersistanceHelper.RestoreState(reader, restored);
					restored.Show();
					Assert.Equal(saved, restored.DesktopBounds);
				}
			}
		}
	}
}
