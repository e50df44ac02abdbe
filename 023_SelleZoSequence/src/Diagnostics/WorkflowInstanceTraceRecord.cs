/*
 * Holds a logical-operation record for one workflow instance: an activity id plus data that can be
 * written as XML or serialized. While the record is in memory, the data is a thin wrapper that
 * reads the live WorkflowInstance each time a value is asked for. On serialization, GetObjectData
 * stores a snapshot of those values instead, and the deserialization constructor reads that
 * snapshot back. Both data classes share one abstract base, so Id, ToString and WriteTo work the
 * same before and after a round trip.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System;

    [Serializable]
    internal sealed class WorkflowInstanceTraceRecord : TraceRecord, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Holds either the live wrapper, set by the public constructors, or the snapshot, restored
        /// by the serialization constructor.
        /// </summary>
        WorkflowInstanceTraceRecordDataBase traceData;
        Guid traceActivityId;

        /// <summary>
        /// Records made this way carry Guid.Empty as their activity id.
        /// </summary>
        internal WorkflowInstanceTraceRecord(WorkflowInstance workflowInstance)
            : this(Guid.Empty, workflowInstance)
        {
        }

        internal WorkflowInstanceTraceRecord(Guid activityId, WorkflowInstance workflowInstance)
        {
            this.traceActivityId = activityId;
            this.traceData = new WorkflowInstanceTraceRecordData(workflowInstance);
        }

        /// <summary>
        /// Reads back the two keys written by GetObjectData, so the key names in the two methods
        /// must stay in step.
        /// </summary>
        WorkflowInstanceTraceRecord(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.traceActivityId = (Guid)info.GetValue("ActivityId", typeof(Guid));
            this.traceData = (WorkflowInstanceTraceRecordDataBase)info.GetValue("TraceData", typeof(WorkflowInstanceTraceRecordDataBase));
        }

        internal override Guid ActivityId
        {
            get { return this.traceActivityId; }
        }

        internal override string Id
        {
            get { return this.traceData.TraceId; }
        }

        public override string ToString()
        {
            return this.traceData.TraceActivityName;
        }

        /// <summary>
        /// The hash follows Id, which is the trace id, so records with equal trace ids hash alike
        /// whatever their activity ids.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        internal override void WriteTo(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("ActivityName", this.traceData.TraceActivityName);
            // Formatted with the invariant culture so the text does not depend on the current
            // thread's culture.
            writer.WriteElementString("WorkflowInstanceId", this.traceData.WorkflowInstanceId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString("Status", this.traceData.Status.ToString());

            // The user and the request URL come from ambient state when the record is written, not
            // from the record itself. Each element is skipped when any link in its chain is null.
            var currentUser = Security.SecurityManager.CurrentAuthenticatedUser;
            if (currentUser != null) { writer.WriteElementString("AuthenticatedUser", currentUser.ToString()); }

            Runtime.WorkflowEngineContext currentContext = Runtime.WorkflowEngineContext.Current;
            if (currentContext != null && currentContext.RuntimeContext != null)
            {
                Web.IHttpContext httpContext = currentContext.RuntimeContext.HttpContext;
                if (httpContext != null && httpContext.Request != null)
                {
                    writer.WriteElementString("HttpRequestRawUrl", httpContext.Request.RawUrl);
                }
            }
        }
        
        /// <summary>
        /// Populates a System.Runtime.Serialization.SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ActivityId", this.ActivityId);
            // The live wrapper holds a WorkflowInstance and is not marked Serializable, so a copy
            // of plain values, read at this moment, goes into the stream instead.
            info.AddValue("TraceData", new SerializableWorkflowInstanceTraceRecordData(this.traceData));
        }
        
        [Serializable]
        abstract class WorkflowInstanceTraceRecordDataBase
        {
            internal abstract string TraceId { get; }
            internal abstract string TraceActivityName { get; }
            internal abstract long WorkflowInstanceId { get; }
            internal abstract WorkflowInstanceStatus Status { get; }
        }

        /// <summary>
        /// Reads each value from the instance on demand. Name, id and status therefore reflect the
        /// instance at the time they are read, not when the record was created.
        /// </summary>
        class WorkflowInstanceTraceRecordData : WorkflowInstanceTraceRecordDataBase
        {
            WorkflowInstance workflowInstance;
            string traceId;

            internal WorkflowInstanceTraceRecordData()
            {
            }

            internal WorkflowInstanceTraceRecordData(WorkflowInstance workflowInstance)
            {
                this.workflowInstance = workflowInstance;
            }

            internal override string TraceId
            {
                get
                {
                    // The trace id is cached on first read. If the instance returns null, it is
                    // read again on the next call.
                    if (this.traceId == null)
                    {
                        this.traceId = this.workflowInstance.DiagnosticsTraceId;
                    }
                    return this.traceId;
                }
            }
            
            internal override string TraceActivityName
            {
                get { return this.workflowInstance.ToString(); }
            }

            internal override long WorkflowInstanceId
            {
                get { return this.workflowInstance.Id; }
            }

            internal override WorkflowInstanceStatus Status
            {
                get { return this.workflowInstance.Status; }
            }
        }

        [Serializable]
        class SerializableWorkflowInstanceTraceRecordData : WorkflowInstanceTraceRecordDataBase
        {
            string traceId;
            string traceActivityName;
            long workflowInstanceId;
            WorkflowInstanceStatus status;

            internal SerializableWorkflowInstanceTraceRecordData()
            {
            }

            /// <summary>
            /// Each value is read once here. When the source is the live wrapper, this is the point
            /// at which the values are frozen.
            /// </summary>
            internal SerializableWorkflowInstanceTraceRecordData(WorkflowInstanceTraceRecordDataBase data)
            {
                this.traceId = data.TraceId;
                this.traceActivityName = data.TraceActivityName;
                this.workflowInstanceId = data.WorkflowInstanceId;
                this.status = data.Status;
            }

            internal override string TraceId
            {
                get { return this.traceId; }
            }

            internal override string TraceActivityName
            {
                get { return this.traceActivityName; }
            }

            internal override long WorkflowInstanceId
            {
                get { return this.workflowInstanceId; }
            }

            internal override WorkflowInstanceStatus Status
            {
                get { return this.status; }
            }
        }
    }
}
