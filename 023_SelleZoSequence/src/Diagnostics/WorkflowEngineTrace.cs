/*
 * Wraps a TraceSource and gates each trace call on levels derived from the source's switch.
 * Initialize reads the switch level, and OnLevelChanged turns it into five cached flags for
 * Critical through Verbose. The typed helpers check those flags before calling the virtual
 * TraceEvent, TraceData or TraceTransfer. These check again through ShouldTrace and then forward
 * to the TraceSource with id 0. Setting Level or TraceSource rebuilds the flags under a lock,
 * while reads are not locked. If the source cannot be created, tracing stays disabled, and at the
 * default level every check returns false.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Text;

    public abstract class WorkflowEngineTrace
    {
        /// <summary>
        /// Set once a TraceSource exists; until then the cached flags stay false and ShouldTrace
        /// tests level directly.
        /// </summary>
        private bool tracingEnabled;
        private bool shouldTraceCritical;
        private bool shouldTraceError;
        private bool shouldTraceWarning;
        private bool shouldTraceInformation;
        private bool shouldTraceVerbose;
        private SourceLevels level;
        private TraceSource traceSource;
        private readonly object lockObject = new object();

        /// <summary>
        /// A failure to create the source is logged and swallowed, leaving traceSource null so that
        /// Initialize skips setup.
        /// </summary>
        protected WorkflowEngineTrace(string traceSourceName)
        {
            try
            {
                this.traceSource = new TraceSource(traceSourceName);
            }
            catch (Exception exception)
            {
                DiagnosticUtility.EventLog.LogError("Host", null, exception);
            }
            this.Initialize();
        }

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
            // The new level applies to this wrapper only. The TraceSource's own switch is not
            // changed, and TraceSource still applies that switch to every call it receives.
            set
            {
                lock (lockObject)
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
            set
            {
                // Replacing the source re-reads its switch level and rebuilds the flags under the
                // same lock that Level uses.
                lock (lockObject)
                {
                    this.traceSource = value;
                    this.Initialize();
                }
            }
        }

        /// <summary>
        /// Each helper checks its cached flag, then calls the virtual method, which checks
        /// ShouldTrace again before reaching the TraceSource.
        /// </summary>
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
        /// Unlike the other Information helpers, this calls TraceSource.TraceInformation directly,
        /// so overrides of the virtual TraceEvent overloads do not see these messages.
        /// </summary>
        public void TraceInformation(string format, params object[] args)
        {
            if (this.ShouldTrace(TraceEventType.Information))
            {
                this.traceSource.TraceInformation(format, args);
            }
        }

        public void TraceVerboseData(object data)
        {
            if (this.ShouldTraceVerbose)
            {
                this.TraceData(TraceEventType.Verbose, data);
            }
        }

        public void TraceVerboseData(params object[] data)
        {
            if (this.ShouldTraceVerbose)
            {
                this.TraceData(TraceEventType.Verbose, data);
            }
        }

        public void TraceVerbose(string description)
        {
            if (this.ShouldTraceVerbose)
            {
                this.TraceEvent(TraceEventType.Verbose, description);
            }
        }

        public void TraceVerbose(string format, params object[] args)
        {
            if (this.ShouldTrace(TraceEventType.Verbose))
            {
                this.TraceEvent(TraceEventType.Verbose, format, args);
            }
        }

        /// <summary>
        /// All forwarders in this class pass event id 0, so listeners cannot tell calls apart by
        /// id.
        /// </summary>
        public virtual void TraceEvent(TraceEventType eventType, string description)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceEvent(eventType, 0, description);
            }
        }

        public virtual void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceEvent(eventType, 0, format, args);
            }
        }

        public virtual void TraceData(TraceEventType eventType, object data)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceData(eventType, 0, data);
            }
        }

        public virtual void TraceData(TraceEventType eventType, params object[] data)
        {
            if (this.ShouldTrace(eventType))
            {
                this.traceSource.TraceData(eventType, 0, data);
            }
        }

        /// <summary>
        /// Transfer is not one of the five cached levels, so ShouldTrace tests its bit against
        /// level. It passes when level includes ActivityTracing (0xFF00, which contains Transfer's
        /// 0x1000) or is All.
        /// </summary>
        public virtual void TraceTransfer(string message, Guid relatedActivityId)
        {
            if (this.ShouldTrace(TraceEventType.Transfer))
            {
                this.traceSource.TraceTransfer(0, message, relatedActivityId);
            }
        }

        /// <summary>
        /// Flattens the exception chain into one Error description: the message line, then each
        /// exception's message and stack trace from outer to inner. E.g. one inner exception gives
        /// the header line plus two message/Stack Trace pairs. The exception object is not passed
        /// as data, so listeners receive only this text.
        /// </summary>
        public void TraceException(string message, Exception ex)
        {
            if (this.ShouldTrace(TraceEventType.Error))
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("{0}\n", message);
                while (ex != null)
                {
                    builder.AppendFormat("{0}\nStack Trace: {1}\n", ex.Message, ex.StackTrace);
                    ex = ex.InnerException;
                }
                this.traceSource.TraceEvent(TraceEventType.Error, 0, builder.ToString());
            }
        }

        /// <summary>
        /// Same flattening without stack traces; when ex is omitted only the message line is sent.
        /// </summary>
        public void TraceWarning(string message, Exception ex = null)
        {
            if (this.ShouldTrace(TraceEventType.Warning))
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("{0}\n", message);
                while (ex != null)
                {
                    builder.AppendFormat("{0}\n", ex.Message);
                    ex = ex.InnerException;
                }
                this.traceSource.TraceEvent(TraceEventType.Warning, 0, builder.ToString());
            }
        }

        /// <summary>
        /// The five standard types use the cached flags. Start, Stop, Suspend, Resume and Transfer
        /// are tested against the level bits, and so is every type while tracing is disabled.
        /// </summary>
        internal bool ShouldTrace(TraceEventType type)
        {
            if (tracingEnabled)
            {
                switch (type)
                {
                    case TraceEventType.Critical:
                        {
                            return this.shouldTraceCritical;
                        }
                    case TraceEventType.Error:
                        {
                            return this.shouldTraceError;
                        }
                    case TraceEventType.Warning:
                        {
                            return this.shouldTraceWarning;
                        }
                    case TraceEventType.Information:
                        {
                            return this.shouldTraceInformation;
                        }
                    case TraceEventType.Verbose:
                        {
                            return this.shouldTraceVerbose;
                        }
                }
            }
            return ShouldTrace(type, this.level);
        }

        /// <summary>
        /// Does nothing when traceSource is null, leaving tracingEnabled and the flags as they
        /// were.
        /// </summary>
        private void Initialize()
        {
            if (traceSource != null)
            {
                this.tracingEnabled = true;
                this.level = traceSource.Switch.Level;
                this.OnLevelChanged();
            }
        }

        /// <summary>
        /// Skipped until tracingEnabled is set, so a Level assigned before any source exists
        /// updates level but not the flags.
        /// </summary>
        private void OnLevelChanged()
        {
            if (tracingEnabled)
            {
                this.shouldTraceCritical = ShouldTrace(TraceEventType.Critical, this.level);
                this.shouldTraceError = ShouldTrace(TraceEventType.Error, this.level);
                this.shouldTraceWarning = ShouldTrace(TraceEventType.Warning, this.level);
                this.shouldTraceInformation = ShouldTrace(TraceEventType.Information, this.level);
                this.shouldTraceVerbose = ShouldTrace(TraceEventType.Verbose, this.level);
            }
        }

        /// <summary>
        /// SourceLevels values are bit masks over TraceEventType bits. Warning is 7 (Critical 1 |
        /// Error 2 | Warning 4), so Error gives 2 &amp; 7 = 2 and passes, while Information gives 8
        /// &amp; 7 = 0 and fails. All (-1) passes every type and Off (0) passes none.
        /// </summary>
        private static bool ShouldTrace(TraceEventType type, SourceLevels level) => (((int)type & (int)level) != 0);
    }
}
