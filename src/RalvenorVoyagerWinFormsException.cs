using System;

namespace Ralvenor.VoyagerLibrary.Core.WinForms
{
	/// <summary>
	/// An error of the WinForms helpers.
	/// </summary>
	public class RalvenorVoyagerWinFormsException : Exception
	{
		public RalvenorVoyagerWinFormsException(string message)
			: base(message)
		{
		}
	}
}
