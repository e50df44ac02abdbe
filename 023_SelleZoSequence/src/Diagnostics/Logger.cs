/*
 * Writes messages to the Windows event log at error, warning or information level, optionally with
 * a category and exception details. Each call reads the event source name from the
 * "EventSourceName" app setting, formats a newline-separated text block and hands it to
 * EventLog.WriteEntry. The class keeps no state, so the call order does not matter. It is marked
 * obsolete in favour of the DiagnosticUtility.EventLog methods.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Utility;

    [Obsolete("Use DiagnosticUtility.EventLog methods.")]
    public static class Logger
    {
        public static void Critical(string message)
        {
            // Only this overload and the message-plus-exception Critical overload catch and drop
            // every exception, so a failed configuration lookup or event log write never reaches
            // the caller. All other overloads let those exceptions propagate.
            try
            {
                EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), message, EventLogEntryType.Error);
            }
            catch
            { }
        }

        public static void Critical(string message, string category)
        {
            // C# concatenation turns a null category or message into an empty string, so the line
            // then reads just "Category: " followed by the newline.
            string msg = "Category: " + category + "\n";
            msg += "Description: " + message + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Error);
        }

        public static void Critical(string message, Exception errorInfo)
        {
            try
            {
                // A null errorInfo throws at GetType. In this overload the catch swallows that
                // exception, so nothing is logged; in the other exception overloads it reaches the
                // caller.
                string msg = errorInfo.GetType().FullName + " exception was thrown\n";
                msg += "Description: " + message + "\n";
                msg += "Source: " + errorInfo.Source + "\n";
                msg += "Stack Trace: " + errorInfo.StackTrace + "\n";

                EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Error);
            }
            catch
            { }
        }

        public static void Critical(string message, string category, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Category: " + category + "\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";
            msg += "Stack Trace: " + errorInfo.StackTrace + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Error);
        }

        public static void Error(string message)
        {
            // Error with just a message, with a category, or with an exception passes 220 as the
            // event ID. Error with both a category and an exception uses the WriteEntry overload
            // without an ID.
            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), message, EventLogEntryType.Error, 220);
        }

        public static void Error(string message, string category)
        {
            string msg = "Category: " + category + "\n";
            msg += "Description: " + message + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Error, 220);
        }

        public static void Error(string message, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";
            msg += "Stack Trace: " + errorInfo.StackTrace + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Error, 220);
        }

        public static void Error(string message, string category, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Category: " + category + "\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";
            msg += "Stack Trace: " + errorInfo.StackTrace + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Error);
        }

        public static void Warning(string message)
        {
            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), message, EventLogEntryType.Warning);
        }

        public static void Warning(string message, string category)
        {
            string msg = "Category: " + category + "\n";
            msg += "Description: " + message + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Warning);
        }

        /// <summary>
        /// The Warning and Debug exception forms stop after Source, while the Critical and Error
        /// forms also append the stack trace.
        /// </summary>
        public static void Warning(string message, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Warning);
        }

        public static void Warning(string message, string category, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Category: " + category + "\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Warning);
        }

        /// <summary>
        /// Debug and Info both write Information entries, so the event log entry type cannot tell
        /// them apart.
        /// </summary>
        public static void Debug(string message)
        {
            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), message, EventLogEntryType.Information);
        }

        public static void Debug(string message, string category)
        {
            string msg = "Category: " + category + "\n";
            msg += "Description: " + message + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Information);
        }

        public static void Debug(string message, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Information);
        }

        public static void Debug(string message, string category, Exception errorInfo)
        {
            string msg = errorInfo.GetType().FullName + " exception was thrown\n";
            msg += "Category: " + category + "\n";
            msg += "Description: " + message + "\n";
            msg += "Source: " + errorInfo.Source + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Information);
        }

        public static void Info(string message)
        {
            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), message, EventLogEntryType.Information);
        }

        public static void Info(string message, string category)
        {
            string msg = "Category: " + category + "\n";
            msg += "Description: " + message + "\n";

            EventLog.WriteEntry(ConfigUtil.GetAppSettingsValue("EventSourceName"), msg, EventLogEntryType.Information);
        }
    }
}
