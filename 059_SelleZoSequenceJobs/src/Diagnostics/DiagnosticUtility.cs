namespace SelleZo.Sequence.Jobs.Diagnostics
{
    /// <summary>
    /// Provides a common access to the windows eventlog and tracing (System.Diagnostics.Trace)
    /// </summary>
    public static class DiagnosticUtility
    {
        #region Fields (2)

        /// <summary>
        /// The <see cref="EventLogInternal"/> implementation.
        /// </summary>
        private static EventLogInternal eventLog = new EventLogInternal();

        /// <summary>
        /// The <see cref="Trace"/> implementation.
        /// </summary>
        private static Trace trace = new Trace();

        #endregion Fields

        #region Properties (2)

        /// <summary>
        /// Gets the <see cref="EventLogInternal"/> instance.
        /// </summary>
        /// <value>The <see cref="EventLogInternal"/> instance.</value>
        internal static EventLogInternal EventLog
        {
            // Both instances are built once, by the static field initialisers, when the class is
            // first used.
            get
            {
                return eventLog;
            }
        }

        /// <summary>
        /// Gets the <see cref="Trace"/> instance.
        /// </summary>
        /// <value>The <see cref="Trace"/> instance.</value>
        public static Trace Trace
        {
            get
            {
                return trace;
            }
        }

        #endregion Properties
    }
}
