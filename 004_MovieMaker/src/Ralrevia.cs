/*
 * Error-reporting base that raises an Error event carrying the message, the calling member's name,
 * the exception and a severity.
 */
using System;
using System.Runtime.CompilerServices;
using MovieMaker;
using Ralrevia.Base;

namespace MovieMaker
{
    public class Ralrevia
    {
        public class Base
        {
            public event EventHandler<ErrorEventArgs> Error;
            public void RaiseError(string message, [CallerMemberName] string function = "", Exception ex = null, SeverityType severity = SeverityType.DebugInfo)
            {
                // An exception logged at the default DebugInfo level is promoted to Sev_Critical;
                // any other severity given explicitly is kept.
                if (ex != null && severity == SeverityType.DebugInfo)
                    severity = SeverityType.Sev_Critical;
                if (Error != null)
                    Error(this, new ErrorEventArgs()
                    {
                        Message = message,
                        Function = function,
                        Exception = ex,
                        Severity = severity
                    }); 
            }
            public void RaiseError(Exception ex, [CallerMemberName] string function = "", SeverityType severity = SeverityType.Sev_Critical)
            {
                // Uses the exception's message, and passes on the function name that
                // CallerMemberName filled for this overload's caller.
                RaiseError(ex.Message, function, ex, severity);
            }

        }
    }
}
