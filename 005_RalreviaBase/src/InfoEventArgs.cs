using System;

namespace Ralrevia.Base
{
	/// <summary>
	/// Event data for a plain message; it carries no severity or exception.
	/// </summary>
	public class InfoEventArgs : EventArgs
	{
		public string Message { get; set; }
		public string Function { get; set; }
	}
}
