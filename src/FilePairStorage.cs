using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ralvenor.VoyagerLibrary.Core.Tools.Storage
{
	/// <summary>
	/// Keeps the pairs in a plain text file, one <c>key=value</c> a line. The file is read when the storage is
	/// created and written whenever a value is set.
	/// </summary>
	public class FilePairStorage : IPersistentPairStorage
	{
		private readonly string path;
		private readonly Dictionary<string, string> pairs = new Dictionary<string, string>();

		public FilePairStorage(string path)
		{
			this.path = path;
			if (File.Exists(path))
			{
				foreach (var line in File.ReadAllLines(path))
				{
					// Values are numbers, so the last '=' separates them from a key that may hold one.
					var separator = line.LastIndexOf('=');
					if (separator > 0)
					{
						pairs[line.Substring(0, separator)] = line.Substring(separator + 1);
					}
				}
			}
		}

		public string GetValue(string key)
		{
			return pairs.TryGetValue(key, out var value) ? value : null;
		}

		public void SetValue(string key, string value)
		{
			pairs[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, pairs.Select(p => p.Key + "=" + p.Value));
		}
	}
}
