/*
 * Carries one audit entry (employee id, time, action, change description, module and severity) as
 * a TraceRecord whose values are fixed at construction and exposed through read-only properties.
 * Each property carries a DataBinding attribute with a field name, so the record can be mapped to
 * storage fields by name. Every instance reports the Id "0" and the same ActivityId, and writes
 * nothing to an XmlWriter.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Diagnostics
{
    internal sealed class AuditTraceRecord : TraceRecord
    {
        private int employeeId;
        private DateTime traceTime;
        private string action;
        private string changeDescription;
        private string moduleName;
        private string severity;

        private Guid activityId;

        public AuditTraceRecord(int employeeId, DateTime traceTime, string action, string changeDescription, string moduleName, string severity)
        {
            this.employeeId = employeeId;
            this.traceTime = traceTime;
            this.action = action;
            this.changeDescription = changeDescription;
            this.moduleName = moduleName;
            this.severity = severity;
            // Every instance gets this same constant GUID, so all audit records share one
            // ActivityId.
            this.activityId = new Guid("AA02564F-B4FE-4c03-B950-29C3BBB5CF14");
        }

        internal override Guid ActivityId
        {
            get { return activityId; }
        }

        internal override string Id
        {
            get { return "0"; }
        }

        /// <summary>
        /// Because nothing is written, EventLogTraceListenerEx turns such a record on top of the
        /// logical operation stack into an empty header string.
        /// </summary>
        internal override void WriteTo(System.Xml.XmlWriter writer)
        {
            // method is no-op
        }

        [DataBinding("fldEmployeeId")]
        internal int EmployeeId
        {
            get { return employeeId; }
        }

        [DataBinding("fldDate")]
        internal DateTime TraceTime
        {
            get { return traceTime; }
        }

        [DataBinding("fldActionType")]
        internal string Action
        {
            get { return action; }
        }

        [DataBinding("fldChangeDescription")]
        internal string ChangeDescription
        {
            get { return changeDescription; }
        }

        [DataBinding("fldModuleName")]
        internal string ModuleName
        {
            get { return moduleName; }
        }

        [DataBinding("fldSeverity")]
        internal string Severity
        {
            get { return severity; }
        }
    }
}
