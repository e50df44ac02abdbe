using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SelleZo.Sequence.Logging
{
    /// <summary>
    /// Named loggers of the jobs distribution and its users: a station,
    /// worker or redirect job asks the host for an ILoggerFactory and makes a logger that carries the
    /// station's metadata with every entry.
    /// </summary>
    public interface ILoggerFactory
    {
        ILogger CreateLogger(string name, LoggerMetadata metadata);
    }

    public interface ILogger : IDisposable
    {
        bool IsDebugEnabled();

        bool IsInformationEnabled();

        bool IsWarningEnabled();

        void Debug(string message);

        void Information(string message);

        void Warning(string message);

        void Warning(string message, Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Named values written with each entry of a logger.
    /// </summary>
    public sealed class LoggerMetadata : Dictionary<string, object>
    {
        public LoggerMetadata()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public LoggerMetadata(IDictionary<string, object> values)
            : base(values, StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// Loggers over a trace source ("sequence.jobs" unless named otherwise), so the entries go where
    /// the host's configuration sends that source. Listed in the engine's services, it is the logger
    /// factory that the stations and the redirect jobs ask the host for.
    /// </summary>
    public sealed class TraceSourceLoggerFactory : SelleZo.Sequence.Runtime.WorkflowEngineService, ILoggerFactory
    {
        private readonly TraceSource source;

        public TraceSourceLoggerFactory()
            : this("sequence.jobs")
        {
        }

        public TraceSourceLoggerFactory(string traceSourceName)
        {
            source = new TraceSource(traceSourceName);
        }

        public ILogger CreateLogger(string name, LoggerMetadata metadata)
        {
            return new TraceSourceLogger(source, name, metadata);
        }

        private sealed class TraceSourceLogger : ILogger
        {
            private readonly TraceSource source;
            private readonly string prefix;

            internal TraceSourceLogger(TraceSource source, string name, LoggerMetadata metadata)
            {
                this.source = source;
                string values = metadata == null || metadata.Count == 0 ? string.Empty
                    : " {" + string.Join(", ", metadata.Select(p => p.Key + "=" + p.Value)) + "}";
                prefix = name + values + ": ";
            }

            public bool IsDebugEnabled() { return source.Switch.ShouldTrace(TraceEventType.Verbose); }

            public bool IsInformationEnabled() { return source.Switch.ShouldTrace(TraceEventType.Information); }

            public bool IsWarningEnabled() { return source.Switch.ShouldTrace(TraceEventType.Warning); }

            public void Debug(string message) { Write(TraceEventType.Verbose, message); }

            public void Information(string message) { Write(TraceEventType.Information, message); }

            public void Warning(string message) { Write(TraceEventType.Warning, message); }

            public void Warning(string message, Exception exception)
            {
                Write(TraceEventType.Warning, message + Environment.NewLine + exception);
            }

            public void Error(string message) { Write(TraceEventType.Error, message); }

            public void Error(string message, Exception exception)
            {
                Write(TraceEventType.Error, message + Environment.NewLine + exception);
            }

            private void Write(TraceEventType type, string message)
            {
                source.TraceEvent(type, 0, prefix + message);
            }

            public void Dispose()
            {
                source.Flush();
            }
        }
    }
}
