namespace Ralvenor.VoyagerLibrary.Core.WinForms.Persistance
{
	/// <summary>
	/// Information for saving the state of a control.
	/// </summary>
	public class SaveInformation
	{
		/// <summary>
		/// Appended to the control's name in the keys, to tell apart controls of the same name.
		/// </summary>
		public string AdditionalPrefix { get; set; }
	}
}
