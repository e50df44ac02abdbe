namespace SelleZo.Sequence.Diagnostics
{
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a trace listener that writes information to a database.
    /// </summary>
    public class DbTraceListener : TraceListener
    {
        private string dbTableName;
        private bool traceDataInitialized;
        private DbTableDataSourceDefinition dataSource;

        /// <summary>
        /// "traceData" must be listed here, or the config loader rejects it as an attribute. Its
        /// value is the target table name.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return new string[] { "traceData" };
        }

        /// <summary>
        /// Writes trace data to the trace listener. If the listener is participating in corrective action, 
        /// it will update the listener IDs stored in the trace information parameter.
        /// </summary>
        /// <param name="eventCache">A <see cref="T:System.Diagnostics.TraceEventCache"/> object that contains the current process ID, thread ID, and stack trace information.</param><param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param><param name="eventType">One of the <see cref="T:System.Diagnostics.TraceEventType"/> values specifying the type of event that has caused the trace.</param><param name="id">A numeric identifier for the event.</param><param name="data">The trace data to emit.</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // The single object is wrapped in an array so both overloads share one path. Only the
            // first element is inspected.
            this.InnerTraceData(eventCache, source, eventType, id, new object[] { data });
        }

        /// <summary>
        /// Writes trace data to the trace listener. If the listener is participating in corrective action, 
        /// it will update the listener IDs stored in the trace information parameter.
        /// </summary>
        /// <param name="eventCache">A <see cref="T:System.Diagnostics.TraceEventCache"/> object that contains the current process ID, thread ID, and stack trace information.</param><param name="source">A name used to identify the output, typically the name of the application that generated the trace event.</param><param name="eventType">One of the <see cref="T:System.Diagnostics.TraceEventType"/> values specifying the type of event that has caused the trace.</param><param name="id">A numeric identifier for the event.</param><param name="data">An array of objects to emit as data.</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            this.InnerTraceData(eventCache, source, eventType, id, data);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            // Only TraceData is supported. Text and event overloads throw, so a trace source wired
            // to this listener must emit TraceData.
            throw new NotImplementedException("DbTraceListener does not support 'TraceEvent' method");
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            throw new NotImplementedException("DbTraceListener does not support 'TraceEvent' method");
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            throw new NotImplementedException("DbTraceListener does not support 'TraceEvent' method");
        }

        public override void Write(string message)
        {
            throw new NotImplementedException("DbTraceListener does not support 'Write' method");
        }

        public override void WriteLine(string message)
        {
            throw new NotImplementedException("DbTraceListener does not support 'WriteLine' method");
        }

        private void InnerTraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            // With no filter, every event is written. The filter receives the data array but no
            // message or format.
            if (this.Filter == null || this.Filter.ShouldTrace(eventCache, source, eventType, id, null, null, data, null))
            {
                // Payloads that are not a TraceRecord are dropped silently.
                var rec = data[0] as SelleZo.Sequence.Diagnostics.TraceRecord;
                if (rec != null)
                {
                    var ds = this.DataSource;

                    var cmds = ds.CreateParametersDictionary();

                    // Only non-public instance properties are read. Public properties are never
                    // written, even if they carry DataBindingAttribute.
                    var recProperties = rec.GetType().GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var dbColumns = recProperties.Where(p => p.GetAttribute<DataBindingAttribute>() != null);
                    
                    foreach (var prop in dbColumns)
                    {
                        var att = prop.GetAttribute<DataBindingAttribute>();
                        // Each property marked with DataBindingAttribute fills the column named by
                        // its ColumnName. If two properties map to the same column, the last one
                        // read wins.
                        cmds[att.ColumnName] = prop.GetValue(rec, null);
                    }

                    ((IDbTableDataSourceExecutor)ds.GetExecutor()).ExecuteInsert(cmds);
                }
            }
        }

        private DbTableDataSourceDefinition DataSource
        {
            get
            {
                // The definition is built once and reused. The table name is captured at that
                // point, so later changes to TraceDbTable do not affect it.
                if (this.dataSource == null)
                {
                    this.dataSource = new DbTableDataSourceDefinition()
                    {
                        TableName = this.TraceDbTable,
                        UseDefaultConnection = true
                    };
                }

                return this.dataSource;
            }
        }

        private string TraceDbTable
        {
            get
            {
                // The table name is read from the attributes lazily, because Attributes is
                // populated from config after the listener is constructed.
                if (!this.traceDataInitialized)
                {
                    this.dbTableName = this.Attributes["traceData"];
                    if (this.dbTableName == null)
                    {
                        // A missing attribute becomes an empty string instead of null, and the
                        // value is cached like any other.
                        this.dbTableName = string.Empty;
                    }
                    this.traceDataInitialized = true;
                }
                return this.dbTableName;
            }
            set
            {
                this.dbTableName = value;
                // Setting a value marks it initialized, so the configured attribute is no longer
                // read.
                this.traceDataInitialized = true;
            }
        }
    }
}
