namespace Lorvalor.Client.Configuration.Types.Log
{
    public static class LogCriteria
    {
        /// <summary>
        /// Severity of a log message; ERROR is Error.
        /// </summary>
        public enum Type
        {
            DEBUG,
            INFO,
            WARN,
            Error,
            ERROR = Error,
            Fault
        }
    }
}
