namespace Ralvenor.VoyagerLibrary.Core.Tools.Storage
{
	/// <summary>
	/// Key/value pairs that outlive the program.
	/// </summary>
	public interface IPersistentPairStorage
	{
		/// <summary>
		/// Reads the value stored under <paramref name="key"/>, or null when there is none.
		/// </summary>
		string GetValue(string key);

		/// <summary>
		/// Stores <paramref name="value"/> under <paramref name="key"/>.
		/// </summary>
		void SetValue(string key, string value);
	}
}
