using System;
using System.Diagnostics;
using System.Text;

namespace SelleZo.Sequence.Jobs.Diagnostics
{
    /// <summary>
    /// Writes event log entries under a source name taken from the "sequence.engine/jobs" section,
    /// with a fixed default. Every write hides its own failures, so logging never throws to the
    /// caller.
    /// </summary>
    internal sealed class EventLogInternal
    {
        #region Fields (2)

        /// <summary>
        /// The default event log source name.
        /// </summary>
        private static readonly string defaultEventLogSourceName = "Renvolio";

        /// <summary>
        /// The event log source name.
        /// </summary>
        private string eventLogSourceName;

        #endregion Fields

        #region Constructors (1)

        internal EventLogInternal()
        {
            string eventLogSourceName = null;
            // Any failure while reading configuration, such as a malformed section or a wrong
            // section type that makes the cast throw, is ignored and the default source is used.
            try
            {
                var config = (Configuration.JobsConfigurationSection)System.Configuration.ConfigurationManager.GetSection("sequence.engine/jobs");
                if (config != null)
                {
                    eventLogSourceName = config.Diagnostics.EventLogSourceName;
                }
            }
            catch
            {
            }

            // An empty or whitespace name from configuration also falls back to the default, so
            // the source name is never blank.
            if (string.IsNullOrWhiteSpace(eventLogSourceName))
            {
                eventLogSourceName = defaultEventLogSourceName;
            }
            this.eventLogSourceName = eventLogSourceName;
        }

        #endregion Constructors

        #region Methods (14)

        // Public Methods (13) 

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Error"/> entry to the event log with the specified message.
        /// </summary>
        /// <param name="message">The event message.</param>
        public void LogError(string message)
        {
            LogEvent(EventLogEntryType.Error, null, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Error"/> entry to the event log with the specified message and exception.
        /// </summary>
        /// <param name="message">The event message.</param>
        /// <param name="exception">The exception to log.</param>
        public void LogError(string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Error, null, exception, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Error"/> entry to the event log with the specified message and category.
        /// </summary>
        /// <param name="category">The event category.</param>
        /// <param name="message">The event message.</param>
        public void LogError(string category, string message)
        {
            LogEvent(EventLogEntryType.Error, category, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Error"/> entry to the event log with the specified message, exception and category.
        /// </summary>
        /// <param name="category">The event category.</param>
        /// <param name="message">The event message.</param>
        /// <param name="exception">The exception to log.</param>
        public void LogError(string category, string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Error, category, exception, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Warning"/> entry to the event log with the specified message.
        /// </summary>
        /// <param name="message">The event message.</param>
        public void LogWarning(string message)
        {
            LogEvent(EventLogEntryType.Warning, null, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Warning"/> entry to the event log with the specified message and exception.
        /// </summary>
        /// <param name="message">The event message.</param>
        /// <param name="exception">The exception to log.</param>
        public void LogWarning(string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Warning, null, exception, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Warning"/> entry to the event log with the specified message and category.
        /// </summary>
        /// <param name="category">The event category.</param>
        /// <param name="message">The event message.</param>
        public void LogWarning(string category, string message)
        {
            LogEvent(EventLogEntryType.Warning, category, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Warning"/> entry to the event log with the specified message, exception and category.
        /// </summary>
        /// <param name="category">The event category.</param>
        /// <param name="message">The event message.</param>
        /// <param name="exception">The exception to log.</param>
        public void LogWarning(string category, string message, Exception exception)
        {
            LogEvent(EventLogEntryType.Warning, category, exception, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Information"/> entry to the event log with the specified message.
        /// </summary>
        /// <param name="message">The event message.</param>
        public void LogInformation(string message)
        {
            LogEvent(EventLogEntryType.Information, null, message);
        }

        /// <summary>
        /// Writes an <see cref="EventLogEntryType.Information"/> entry to the event log with the specified message and category.
        /// </summary>
        /// <param name="category">The event category.</param>
        /// <param name="message">The event message.</param>
        public void LogInformation(string category, string message)
        {
            LogEvent(EventLogEntryType.Information, category, message);
        }

        /// <summary>
        /// Writes an entry to the event log with the specified event type and message and category.
        /// </summary>
        /// <param name="type">One of the <see cref="EventLogEntryType"/> values.</param>
        /// <param name="category">The event category.</param>
        /// <param name="message">The event message.</param>
        public void LogEvent(EventLogEntryType type, string category, string message)
        {
            var builder = new StringBuilder();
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
        /// Writes an entry to the event log with the specified event type, message, exception and category.
        /// </summary>
        /// <param name="type">One of the <see cref="EventLogEntryType"/> values.</param>
        /// <param name="category">The event category.</param>
        /// <param name="exception">The exception to log.</param>
        /// <param name="message">The event message.</param>
        public void LogEvent(EventLogEntryType type, string category, Exception exception, string message)
        {
            var builder = new StringBuilder();
            // The exception type line goes first, so the entry's first line names the failure;
            // Source and StackTrace are added at the end.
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
        /// Writes an entry to the event log with the specified event type, the format of the message and the message args
        /// </summary>
        /// <param name="type">One of the <see cref="EventLogEntryType"/> values.</param>
        /// <param name="category">The event category.</param>
        /// <param name="format">The event message format.</param>
        /// <param name="args">Arguments to use in the format of the event message.</param>
        public void LogEvent(EventLogEntryType type, string category, string format, params object[] args)
        {
            string message;
            // With a null args array the format string is used as it is, so braces in the message
            // do not cause a FormatException. Formatting uses the invariant culture, so numbers
            // and dates read the same on every machine.
            if (args != null)
            {
                message = string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
            }
            else
            {
                message = format;
            }
            LogEvent(type, category, message);
        }

        // Internal/Private Methods (1) 

        /// <summary>
        /// Writes an entry to the EventLog, surpressing any exception.
        /// </summary>
        /// <param name="type">One of the <see cref="EventLogEntryType"/> values.</param>
        /// <param name="message">The event message.</param>
        private void WriteEntry(EventLogEntryType type, string message)
        {
            try
            {
                // EventLog here resolves to the System.Diagnostics.EventLog static method, not to
                // the DiagnosticUtility property. Writing can fail if the source is not registered
                // or the process lacks rights; those failures are swallowed below.
                EventLog.WriteEntry(this.eventLogSourceName, message, type);
            }
            catch
            {
                // Here we supress any exception to avoid breaking the code if the Logging fails or any other Error occurs.
            }
        }

        #endregion Methods
    }
}
