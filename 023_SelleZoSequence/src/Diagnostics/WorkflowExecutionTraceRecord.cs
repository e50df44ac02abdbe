/*
 * Trace record describing one change made by an employee at a given time. Its three
 * DataBinding-tagged properties expose the employee id, time and description under the names
 * fldEmployeeId, fldDate and fldChangeDescription. Every record has the same fixed activity Guid
 * and the Id "0", and WriteTo writes no XML, so these properties are the record's only payload.
 */
namespace SelleZo.Sequence.Diagnostics
{
	using System;
	using System.Xml;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Utility;

	internal sealed class WorkflowExecutionTraceRecord : TraceRecord
    {
        Guid activityId;
        int employeeId;
        DateTime traceTime;
        string changeDescription;

        public WorkflowExecutionTraceRecord(int employeeId, DateTime traceTime, string changeDescription)
        {
            this.traceTime = traceTime;
            this.changeDescription = changeDescription;
            // The same fixed Guid is used for every record, so ActivityId does not tell one record
            // from another.
            this.activityId = new Guid("0E077B3F-A03B-4180-9F07-0A90C9176771");
            this.employeeId = employeeId;
        }

        internal override Guid ActivityId
        {
            get { return this.activityId; }
        }

        /// <summary>
        /// Intentionally writes nothing; an XML trace of this record holds only what the base
        /// TraceRecord adds.
        /// </summary>
        internal override void WriteTo(XmlWriter writer) { }

        internal override string Id
        {
            get { return "0"; }
        }

        [DataBinding("fldEmployeeId")]
        internal int EmployeeId
        {
            get { return this.employeeId; }
        }

        [DataBinding("fldDate")]
        internal DateTime TraceTime
        {
            get { return this.traceTime; }
        }

        [DataBinding("fldChangeDescription")]
        internal string ChangeDescription
        {
            get { return this.changeDescription; }
        }
    }
}
