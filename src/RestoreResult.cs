namespace Ralvenor.VoyagerLibrary.Core.WinForms.Persistance
{
	/// <summary>
	/// What a restore did.
	/// </summary>
	public class RestoreResult
	{
		/// <summary>
		/// A result in which nothing was done; a new one each time, so no caller can change what later calls get.
		/// </summary>
		public static RestoreResult Empty => new RestoreResult();

		/// <summary>
		/// Whether the form was moved or its window state changed.
		/// </summary>
		public bool DidMoveForm { get; set; }
	}
}
