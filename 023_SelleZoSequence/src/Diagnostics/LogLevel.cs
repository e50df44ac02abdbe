using System;

namespace SelleZo.Sequence.Diagnostics
{
    /// <summary>
    ///   Defines specific logging level.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        /// <summary>
        ///   Non logging level.
        /// </summary>
        None = 0,
        /// <summary>
        ///   Critical logging level.
        /// </summary>
        Critical = 1,
        /// <summary>
        ///   Error logging level.
        /// </summary>
        Error = 2 | Critical,
        /// <summary>
        ///   Warning logging level.
        /// </summary>
        Warning = 4 | Error,
        /// <summary>
        ///   Information logging level.
        /// </summary>
        Info = 8 | Warning,
        /// <summary>
        ///   Debugging logging level.
        /// </summary>
        Debug = 16 | Info
    }
}
