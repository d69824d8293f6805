using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Ralvenor.VoyagerLibrary.Core.Tools.Storage
{
	/// <summary>
	/// Reads and writes single values of an <see cref="IPersistentPairStorage"/>.
	/// </summary>
	public static class PersistanceHelper
	{
		/// <summary>
		/// The storage used when none is given. By default a file in the user's local application data folder,
		/// named after the running program.
		/// </summary>
		public static IPersistentPairStorage Storage { get; set; } = new FilePairStorage(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
			(Assembly.GetEntryAssembly()?.GetName().Name ?? Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName)) + ".settings"));

		/// <summary>
		/// Stores the invariant-culture text of <paramref name="value"/> under <paramref name="key"/>.
		/// </summary>
		public static void SaveValue(IPersistentPairStorage storage, string key, object value)
		{
			storage.SetValue(key, Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Returns the value stored under <paramref name="key"/>, or <paramref name="defaultValue"/> when there is none.
		/// </summary>
		public static object RestoreValue(IPersistentPairStorage storage, string key, object defaultValue)
		{
			return storage.GetValue(key) ?? defaultValue;
		}
	}
}
