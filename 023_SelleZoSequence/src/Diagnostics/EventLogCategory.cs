namespace SelleZo.Sequence.Diagnostics
{
    /// <summary>
    ///   Defines public event log categories.
    /// </summary>
    public static class EventLogCategory
    {
        /// <summary>
        ///   Defines host event log entries
        /// </summary>
        public const string Host = "Host";
        /// <summary>
        ///   Defines runtime event log entries
        /// </summary>
        public const string Runtime = "Runtime";
        /// <summary>
        ///   Defines runtime UI event log entries
        /// </summary>
        public const string RuntimeUI = "RuntimeUI";
        /// <summary>
        ///   Defines designtime event log entries
        /// </summary>
        public const string Designtime = "Designtime";
        /// <summary>
        ///   Defines web interfaces event log entries
        /// </summary>
        public const string WebInterfaces = "WebInterfaces";
        /// <summary>
        ///   Defines web dynamic interfaces event log entries
        /// </summary>
        public const string WebDynamicInterfaces = "WebDynamicInterfaces";
    }
}
