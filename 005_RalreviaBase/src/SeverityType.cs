namespace Ralrevia.Base
{
        public enum SeverityType
        {
            /// <summary>
            /// DebugInfo is 0, so it is what an unset Severity holds.
            /// </summary>
            DebugInfo = 0,
            Sev_Critical = 1,
            Sev_Warning = 2
        }
}
