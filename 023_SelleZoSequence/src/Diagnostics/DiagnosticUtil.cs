/*
 * Gives static access to one event logger and several named trace objects, all created once when
 * DiagnosticUtility is first used. The event source name comes from the EventSourceName app
 * setting. Every EventLogger overload funnels into a LogEvent method, which builds a multi-line
 * text block and hands it to WriteEntry. WriteEntry discards any failure from the event log, so
 * logging never throws back into the caller.
 */
namespace SelleZo.Sequence.Diagnostics
{
	using System;
	using System.Globalization;
	using System.Text;
	using System.Diagnostics;
	using SelleZo.Sequence.Utility;

	public static class DiagnosticUtility
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so Initialize already
        /// sees the configured source name.
        /// </summary>
        private static readonly string eventLogSourceName = ConfigUtil.GetAppSettingsValue("EventSourceName");
        private static EventLogger eventLog;
        private static WorkflowEngineHostTrace host;
        private static WorkflowRuntimeTrace runtime;
        private static WorkflowDesigntimeTrace designtime;
        private static RolesCacheTrace rolesCache;

        static DiagnosticUtility()
        {
            Initialize();
        }

        /// <summary>
        /// Each trace object gets a fixed name, such as "sequence.runtime".
        /// </summary>
        static void Initialize()
        {
            eventLog = new EventLogger(eventLogSourceName);
            host = new WorkflowEngineHostTrace("sequence.host");
            runtime = new WorkflowRuntimeTrace("sequence.runtime");
            designtime = new WorkflowDesigntimeTrace("sequence.designtime");
            rolesCache = new RolesCacheTrace("sequence.rolescache");
        }
        
        public static EventLogger EventLog { get { return eventLog; } }
        public static WorkflowEngineHostTrace Host { get { return host; } }
        public static WorkflowRuntimeTrace Runtime { get { return runtime; } }
        public static WorkflowDesigntimeTrace Designtime { get { return designtime; } }
        public static RolesCacheTrace RolesCache { get { return rolesCache; } }
    }

    /// <summary>
    /// Wraps one event source. The overloads differ only in entry type and in whether a category or
    /// exception is passed; a missing category is passed as null and left out of the text.
    /// </summary>
    public sealed class EventLogger
    {
        string eventLogSourceName;

        internal EventLogger(string eventLogSourceName)
        {
            this.eventLogSourceName = eventLogSourceName;
        }

        public void LogError(string message)
        {
            LogEvent(EventLogEntryType.Error, null, message);
        }
        public void LogError(string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Error, null, exception, message);
        }
        public void LogError(string category, string message)
        {
            LogEvent(EventLogEntryType.Error, category, message);
        }
        public void LogError(string category, string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Error, category, exception, message);
        }

        public void LogWarning(string message)
        {
            LogEvent(EventLogEntryType.Warning, null, message);
        }
        public void LogWarning(string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Warning, null, exception, message);
        }
        public void LogWarning(string category, string message)
        {
            LogEvent(EventLogEntryType.Warning, category, message);
        }
        public void LogWarning(string category, string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Warning, category, exception, message);
        }

        public void LogInformation(string message)
        {
            LogEvent(EventLogEntryType.Information, null, message);
        }
        public void LogInformation(string category, string message)
        {
            LogEvent(EventLogEntryType.Information, category, message);
        }

        /// <summary>
        /// Null parts are skipped. For example, LogError("Db", "timeout") writes "Category: Db" and
        /// "Description: timeout" on separate lines, and with both parts null the entry text is
        /// empty.
        /// </summary>
        public void LogEvent(EventLogEntryType type, string category, string message)
        {
            StringBuilder builder = new StringBuilder();

            if (category != null)
            {
                builder.AppendLine("Category: " + category);
            }
            if (message != null)
            {
                builder.AppendLine("Description: " + message);
            }

            WriteEntry(type, builder.ToString());
        }

        /// <summary>
        /// Order of the entry: exception type header, then category, then description, then the
        /// exception's Source and StackTrace.
        /// </summary>
        public void LogEvent(EventLogEntryType type, string category, Exception exception, string message)
        {
            StringBuilder builder = new StringBuilder();

            if (exception != null)
            {
                builder.AppendLine(exception.GetType().FullName + " exception was thrown.");
            }
            if (category != null)
            {
                builder.AppendLine("Category: " + category);
            }
            if (message != null)
            {
                builder.AppendLine("Description: " + message);
            }
            if (exception != null)
            {
                builder.AppendLine("Source: " + exception.Source);
                builder.AppendLine("StackTrace: " + exception.StackTrace);
            }

            WriteEntry(type, builder.ToString());
        }

        /// <summary>
        /// When args is null the format string is used as it is, which avoids string.Format's
        /// argument check on a null array. Braces in it are then not treated as placeholders.
        /// </summary>
        public void LogEvent(EventLogEntryType type, string category, string format, params object[] args)
        {
            string description;
            if (args != null)
            {
                description = string.Format(CultureInfo.InvariantCulture, format, args);
            }
            else
            {
                description = format;
            }

            LogEvent(type, category, description);
        }

        /// <summary>
        /// Every exception from the event log, such as a missing or unregistered source, is
        /// swallowed here.
        /// </summary>
        void WriteEntry(EventLogEntryType type, string message)
        {
            try
            {
                System.Diagnostics.EventLog.WriteEntry(eventLogSourceName, message, type);
            }
            catch
            {
                // Suppress any exceptions in trace collection
            }
        }
    }
}
