using System;
using System.Diagnostics;
using System.Text;

namespace SelleZo.Sequence.Jobs.Diagnostics
{
    /// <summary>
    /// Wraps the "sequence.jobs" TraceSource. The per-level flags are cached from its switch level
    /// so that the level checks are just field reads.
    /// </summary>
    public sealed class Trace
    {
        #region Fields (10)

        /// <summary>
        /// The default <see cref="TraceSource"/> name.
        /// </summary>
        private static readonly string defaultTraceSourceName = "sequence.jobs";

        /// <summary>
        /// Controls access to <see cref="Trace.TraceSource" />.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// The <see cref="SourceLevels"/> value that indicates the source levels.
        /// </summary>
        private SourceLevels level;

        /// <summary>
        /// Indicates whether tracing is enabled.
        /// </summary>
        private bool tracingEnabled;

        /// <summary>
        /// Indicates whether critical messages should be traced.
        /// </summary>
        private bool shouldTraceCritical;

        /// <summary>
        /// Indicates whether error messages should be traced.
        /// </summary>
        private bool shouldTraceError;

        /// <summary>
        /// Indicates whether warning messages should be traced.
        /// </summary>
        private bool shouldTraceWarning;

        /// <summary>
        /// Indicates whether information messages should be traced.
        /// </summary>
        private bool shouldTraceInformation;

        /// <summary>
        /// Indicates whether verbose messages should be traced.
        /// </summary>
        private bool shouldTraceVerbose;

        /// <summary>
        /// Holds the trace source.
        /// </summary>
        private TraceSource traceSource;

        #endregion Fields

        #region Constructors (1)

        internal Trace()
        {
            try
            {
                // If the source cannot be created, the failure is written to the event log,
                // traceSource stays null and tracing stays disabled. The nested try keeps the
                // constructor from throwing even if event logging fails.
                this.traceSource = new TraceSource(Trace.defaultTraceSourceName);
            }
            catch (Exception ex)
            {
                try
                {
                    DiagnosticUtility.EventLog.LogError("Jobs.Host", Rs.ExTraceFailedToCreateDiagnosticsTraceSource, ex);
                }
                catch
                {
                }
            }
            // Initialize does nothing while traceSource is null, so the cached level flags all
            // stay false.
            this.Initialize();
        }

        #endregion Constructors

        #region Properties (7)

        public bool ShouldTraceCritical
        {
            get
            {
                return this.shouldTraceCritical;
            }
        }

        public bool ShouldTraceError
        {
            get
            {
                return this.shouldTraceError;
            }
        }

        public bool ShouldTraceWarning
        {
            get
            {
                return this.shouldTraceWarning;
            }
        }

        public bool ShouldTraceInformation
        {
            get
            {
                return this.shouldTraceInformation;
            }
        }

        public bool ShouldTraceVerbose
        {
            get
            {
                return this.shouldTraceVerbose;
            }
        }

        internal SourceLevels Level
        {
            get
            {
                return this.level;
            }
            // Setting the level and recomputing the flags happen together under the lock, so other
            // setters never see a level that does not match the flags. Readers do not take the
            // lock.
            set
            {
                lock (this.lockObject)
                {
                    this.level = value;
                    this.OnLevelChanged();
                }
            }
        }

        internal TraceSource TraceSource
        {
            get
            {
                return this.traceSource;
            }
            // Swapping the source re-reads its switch level through Initialize. A null value
            // leaves the previous flags and tracingEnabled unchanged.
            set
            {
                lock (this.lockObject)
                {
                    this.traceSource = value;
                    this.Initialize();
                }
            }
        }

        #endregion Properties

        #region Methods (25)

        // Public Methods (21) 

        public void TraceCriticalEvent(string description)
        {
            if (this.ShouldTraceCritical)
            {
                this.TraceEvent(TraceEventType.Critical, description);
            }
        }

        public void TraceCriticalEvent(string format, params object[] args)
        {
            if (this.ShouldTraceCritical)
            {
                this.TraceEvent(TraceEventType.Critical, format, args);
            }
        }

        public void TraceCriticalData(object data)
        {
            if (this.ShouldTraceCritical)
            {
                this.TraceData(TraceEventType.Critical, data);
            }
        }

        public void TraceCriticalData(params object[] data)
        {
            if (this.ShouldTraceCritical)
            {
                this.TraceData(TraceEventType.Critical, data);
            }
        }

        public void TraceErrorEvent(string description)
        {
            if (this.ShouldTraceError)
            {
                this.TraceEvent(TraceEventType.Error, description);
            }
        }

        public void TraceErrorEvent(string format, params object[] args)
        {
            if (this.ShouldTraceError)
            {
                this.TraceEvent(TraceEventType.Error, format, args);
            }
        }

        public void TraceErrorData(object data)
        {
            if (this.ShouldTraceError)
            {
                this.TraceData(TraceEventType.Error, data);
            }
        }

        public void TraceErrorData(params object[] data)
        {
            if (this.ShouldTraceError)
            {
                this.TraceData(TraceEventType.Error, data);
            }
        }

        public void TraceInformationEvent(string description)
        {
            if (this.ShouldTraceInformation)
            {
                this.TraceEvent(TraceEventType.Information, description);
            }
        }

        public void TraceInformationEvent(string format, params object[] args)
        {
            if (this.ShouldTraceInformation)
            {
                this.TraceEvent(TraceEventType.Information, format, args);
            }
        }

        public void TraceInformationData(object data)
        {
            if (this.ShouldTraceInformation)
            {
                this.TraceData(TraceEventType.Information, data);
            }
        }

        public void TraceInformationData(params object[] data)
        {
            if (this.ShouldTraceInformation)
            {
                this.TraceData(TraceEventType.Information, data);
            }
        }

        public void TraceInformation(string description)
        {
            if (this.ShouldTraceInformation)
            {
                this.TraceEvent(TraceEventType.Information, description);
            }
        }

        /// <summary>
        /// Unlike the other overloads, this goes straight to TraceSource.TraceInformation, which
        /// sends an Information event with id 0.
        /// </summary>
        public void TraceInformation(string format, params object[] args)
        {
            if (this.ShouldTrace(TraceEventType.Information))
            {
                this.traceSource.TraceInformation(format, args);
            }
        }

        /// <summary>
        /// Events are written with id 0. The level check runs again here even though the typed
        /// wrappers above have already checked it.
        /// </summary>
        public void TraceEvent(TraceEventType eventType, string description)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceEvent(eventType, 0, description);
            }
        }

        public void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceEvent(eventType, 0, format, args);
            }
        }

        public void TraceData(TraceEventType eventType, object data)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceData(eventType, 0, data);
            }
        }

        public void TraceData(TraceEventType eventType, params object[] data)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceData(eventType, 0, data);
            }
        }

        /// <summary>
        /// Writes a transfer message.
        /// </summary>
        /// <param name="message">A message specifying the kind of transfer.</param>
        /// <param name="relatedActivityId">A <see cref="Guid"/> object that identifies the new activity (the destination activity).</param>
        public void TraceTransfer(string message, Guid relatedActivityId)
        {
            if (this.ShouldTrace(TraceEventType.Transfer))
            {
                this.traceSource.TraceTransfer(0, message, relatedActivityId);
            }
        }

        /// <summary>
        /// Writes trace data for exceptions with aditional user defined information.
        /// </summary>
        /// <param name="message">Message to write to the log.</param>
        /// <param name="ex">Exception to write to the log.</param>
        public void TraceException(string message, Exception ex)
        {
            // Every exception in the inner chain is written, outermost first, as message and stack
            // trace, all in a single Error event.
            if (this.ShouldTrace(TraceEventType.Error))
            {
                var builder = new StringBuilder();
                builder.AppendFormat("{0}\n", message);
                while (ex != null)
                {
                    builder.AppendFormat("{0}\nStack Trace: {1}\n", ex.Message, ex.StackTrace);
                    ex = ex.InnerException;
                }
                traceSource.TraceEvent(TraceEventType.Error, 0, builder.ToString());
            }
        }

        /// <summary>
        /// Writes a warning message.
        /// </summary>
        public void TraceWarning(string message)
        {
            this.TraceEvent(TraceEventType.Warning, message);
        }

        /// <summary>
        /// Writes warning data for exceptions with aditional user defined information.
        /// </summary>
        /// <param name="message">Message to write to the log.</param>
        /// <param name="ex">Exception to write to the log.</param>
        public void TraceWarning(string message, Exception ex)
        {
            // Same as TraceException but at Warning level and with messages only, no stack traces.
            if (this.ShouldTrace(TraceEventType.Warning))
            {
                var builder = new StringBuilder();
                builder.AppendFormat("{0}\n", message);
                while (ex != null)
                {
                    builder.AppendFormat("{0}\n", ex.Message);
                    ex = ex.InnerException;
                }
                traceSource.TraceEvent(TraceEventType.Warning, 0, builder.ToString());
            }
        }

        // Internal/Private Methods (4) 

        /// <summary>
        /// Determines whether a trace based on the specified <see cref="TraceEventType"/> should be traced or not.
        /// </summary>
        /// <param name="type">A bitwise combination of the enumeration values.</param>
        /// <returns>
        /// <c>true</c> if messages of the specified <paramref name="type"/> should be traced; otherwise, <c>false</c>.
        /// </returns>
        internal bool ShouldTrace(TraceEventType type)
        {
            // Once enabled, the five standard levels use the cached flags; other event types, such
            // as Transfer or Start, fall through to the bitwise check against the level.
            if (this.tracingEnabled)
            {
                switch (type)
                {
                    case TraceEventType.Critical:
                        return this.shouldTraceCritical;
                    case TraceEventType.Error:
                        return this.shouldTraceError;
                    case TraceEventType.Warning:
                        return this.shouldTraceWarning;
                    case TraceEventType.Information:
                        return this.shouldTraceInformation;
                    case TraceEventType.Verbose:
                        return this.shouldTraceVerbose;
                }
            }
            // Also used before any source exists. Level then defaults to SourceLevels.Off (0), so
            // every check returns false.
            return ShouldTrace(type, this.level);
        }

        /// <summary>
        /// Initializes the <see cref="Trace"/> class.
        /// </summary>
        private void Initialize()
        {
            // Setting tracingEnabled has to come before OnLevelChanged, because OnLevelChanged
            // only fills the flags when tracing is enabled.
            if (this.traceSource != null)
            {
                this.tracingEnabled = true;
                this.level = this.traceSource.Switch.Level;
                this.OnLevelChanged();
            }
        }

        /// <summary>
        /// Provides notification that the <see cref="Level"/> has changed.
        /// </summary>
        private void OnLevelChanged()
        {
            if (this.tracingEnabled)
            {
                this.shouldTraceCritical = ShouldTrace(TraceEventType.Critical, this.level);
                this.shouldTraceError = ShouldTrace(TraceEventType.Error, this.level);
                this.shouldTraceWarning = ShouldTrace(TraceEventType.Warning, this.level);
                this.shouldTraceInformation = ShouldTrace(TraceEventType.Information, this.level);
                this.shouldTraceVerbose = ShouldTrace(TraceEventType.Verbose, this.level);
            }
        }

        /// <summary>
        /// Determines whether a trace based on the specified <see cref="TraceEventType"/> should be traced or not,
        /// using the specified <see cref="SourceLevels"/> value.
        /// </summary>
        /// <param name="type">A bitwise combination of the enumeration values.</param>
        /// <param name="level">One of the enumeration values that specifies the event severity level. This severity
        /// level indicates whether an event is worthy of being logged by a trace source.</param>
        /// <returns>
        /// <c>true</c> if messages of the specified event type and severity level should be traced; otherwise, <c>false</c>.
        /// </returns>
        private static bool ShouldTrace(TraceEventType type, SourceLevels level)
        {
            // SourceLevels and TraceEventType share bit values, so AND-ing them tests whether the
            // event's bit is in the level. For example, Warning (4) against SourceLevels.Error (3)
            // gives 0, so the event is not traced.
            return (type & (TraceEventType)level) != (TraceEventType)0;
        }

        #endregion Methods
    }
}
