namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// Set the log level
    /// </summary>
    public enum MB2_LogLevel
    {
        /// <summary>
        /// No Logging
        /// </summary>
        none = 0,
        /// <summary>
        /// Logs only errors
        /// </summary>
        error = 1,
        /// <summary>
        /// Logs warnings and errors
        /// </summary>
        warn = 2,
        /// <summary>
        /// Logs info, warnings and errors
        /// </summary>
        info = 3,
        /// <summary>
        /// Logs debug, info, warnings and errors
        /// </summary>
        debug = 4,
        /// <summary>
        /// Logs trace messages (eg. entering and leaving methods)
        /// </summary>
        trace = 5
    }

}
