using System;

namespace Ralrevia.Base
{
        /// <summary>
        /// Event data for a reported error; Exception stays null unless the raiser sets one.
        /// </summary>
        public class ErrorEventArgs : EventArgs
        {
            public string Message { get; set; }
            public string Function { get; set; }
            public Exception Exception { get; set; }
            public SeverityType Severity { get; set; }
        }
}
