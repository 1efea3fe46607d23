/*
 * Lets derived classes report errors and informational messages through the Error and Info events,
 * stamping each with the calling member's name; raising either with no subscribers does nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ralrevia.Base
{
	public class Base
	{
		public event EventHandler<ErrorEventArgs> Error;
		public event EventHandler<InfoEventArgs> Info;

		/// <summary>
		/// The compiler fills in function with the caller's member name, and severity defaults to
		/// critical.
		/// </summary>
		public void RaiseError(string message, 
			[CallerMemberName]string function = "", 
			Exception ex = null, 
			SeverityType severity = SeverityType.Sev_Critical)
		{
			if (Error != null)
			{
				Error(this, new ErrorEventArgs() {Message = message, Function=function, Exception=ex, Severity=severity });
			}
			
		}

		/// <summary>
		/// Reuses the exception's Message as the error text and forwards the exception itself.
		/// </summary>
		public void RaiseError(Exception ex, 
			[CallerMemberName]string function = "",
			SeverityType severity = SeverityType.Sev_Critical)
		{
			RaiseError(ex.Message, function, ex, severity);
		}

		public void RaiseInfo(string message, 
			[CallerMemberName]string function = "")
		{
			if (Info != null)
			{
				Info(this, new InfoEventArgs { Message = message, Function = function });
			}
		}
	}
}
