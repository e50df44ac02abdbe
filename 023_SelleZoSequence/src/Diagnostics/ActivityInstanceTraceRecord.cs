/*
 * Turns one activity instance's details into a trace record that writes them as XML elements and
 * can be serialized. While the record is live, every value is read on demand from the wrapped
 * ActivityInstance, so WriteTo and ToString show that instance's state at the moment they are
 * called. GetObjectData swaps the live wrapper for a fixed snapshot copy, and the private
 * constructor restores that snapshot, so a deserialized record no longer refers to any
 * ActivityInstance. Both wrappers share one abstract shape, so the rest of the class uses
 * traceData without knowing which kind it holds.
 */
namespace SelleZo.Sequence.Diagnostics
{
	using System;
	using System.Runtime.Serialization;
	using System.Xml;
	using System.Globalization;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Utility;

	/// <summary>
	/// A serializable data structure representing activity instance information,
	/// intended to be passed to trace listeners as as part of the data payload of
	/// current trace records.
	/// </summary>
	[Serializable]
    internal sealed class ActivityInstanceTraceRecord : TraceRecord, ISerializable
    {
        /// <summary>
        /// Holds the live wrapper after the public constructor, or the snapshot after
        /// deserialization.
        /// </summary>
        ActivityInstanceTraceRecordDataBase traceData;
        /// <summary>
        /// The trace record's own activity id, returned by ActivityId; this is separate from
        /// traceData.ActivityId, which is the workflow activity's Guid.
        /// </summary>
        Guid traceActivityId;
        string id;

        /// <summary>
        /// The instance is wrapped, not copied, so later changes to it show up in any later
        /// WriteTo.
        /// </summary>
        internal ActivityInstanceTraceRecord(string id, Guid activityId, ActivityInstance activityInstance)
        {
            this.traceActivityId = activityId;
            this.id = id;
            this.traceData = new ActivityInstanceTraceRecordData(activityInstance);
        }

        /// <summary>
        /// Marked Serializable so it can be the declared type for the TraceData entry; subclasses
        /// supply all of the values.
        /// </summary>
        [Serializable]
        abstract class ActivityInstanceTraceRecordDataBase
        {
            internal abstract long WorkflowInstanceId { get; }
            internal abstract long ActivityInstanceId { get; }
            internal abstract string ActivityName { get; }
            internal abstract Guid ActivityId { get; }
            internal abstract string Type { get; }
            internal abstract ActivityInstanceStatus Status { get; }
            internal abstract ActivityInstanceResult Result { get; }
            internal abstract object Value { get; }
        }

        /// <summary>
        /// Deserialization constructor; the keys must match the ones GetObjectData writes, and
        /// TraceData comes back as the snapshot type.
        /// </summary>
        private ActivityInstanceTraceRecord(SerializationInfo info, StreamingContext context)
        {
            this.traceActivityId = (Guid)info.GetValue("ActivityId", typeof(Guid));
            this.id = (string)info.GetValue("Id", typeof(string));
            this.traceData = (ActivityInstanceTraceRecordDataBase)info.GetValue("TraceData", typeof(ActivityInstanceTraceRecordDataBase));
        }

        /// <summary>
        /// Not marked Serializable, because every getter reads through to the live instance;
        /// GetObjectData never writes it directly and copies it into the snapshot instead.
        /// </summary>
        class ActivityInstanceTraceRecordData : ActivityInstanceTraceRecordDataBase
        {
            ActivityInstance activityInstance;

            internal ActivityInstanceTraceRecordData(ActivityInstance activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            internal override long WorkflowInstanceId
            {
                get { return this.activityInstance.WorkflowInstance.Id; }
            }

            internal override long ActivityInstanceId
            {
                get { return this.activityInstance.Id; }
            }

            internal override string ActivityName
            {
                // The activity name is whatever the instance's ToString returns.
                get { return this.activityInstance.ToString(); }
            }

            internal override Guid ActivityId
            {
                get { return this.activityInstance.Activity.Id; }
            }

            internal override string Type
            {
                // Short type name without the namespace.
                get { return this.activityInstance.Activity.GetType().Name; }
            }

            internal override ActivityInstanceStatus Status
            {
                get { return this.activityInstance.Status; }
            }

            internal override ActivityInstanceResult Result
            {
                get { return this.activityInstance.Result; }
            }

            internal override object Value
            {
                get { return this.activityInstance.Value; }
            }
        }

        /// <summary>
        /// Fixed copy of every value, taken when the record is serialized.
        /// </summary>
        [Serializable]
        class SerializableActivityInstanceTraceRecordData : ActivityInstanceTraceRecordDataBase
        {
            private long workflowInstanceId;
            private long activityInstanceId;
            private string activityName;
            private Guid activityId;
            private string type;
            private ActivityInstanceStatus status;
            private ActivityInstanceResult result;
            private object value;

            internal SerializableActivityInstanceTraceRecordData(ActivityInstanceTraceRecordDataBase data)
            {
                this.workflowInstanceId = data.WorkflowInstanceId;
                this.activityInstanceId = data.ActivityInstanceId;
                this.activityName = data.ActivityName;
                this.activityId = data.ActivityId;
                this.type = data.Type;
                this.status = data.Status;
                this.result = data.Result;

                // Value is read once and then filtered before it is stored.
                var val = data.Value;

                // Special casing to avoid exceptions from type resolving values when deserializing
                if (val != null && TypeUtil.IsPrimitiveType(val.GetType()))
                {
                    // Only values that TypeUtil.IsPrimitiveType accepts are kept. Anything else,
                    // such as a custom object, leaves value null, so after a round trip WriteTo
                    // leaves out the Value element for it.
                    this.value = val;
                }
            }

            internal override long WorkflowInstanceId
            {
                get { return this.workflowInstanceId; }
            }

            internal override long ActivityInstanceId
            {
                get { return this.activityInstanceId; }
            }

            internal override string ActivityName
            {
                get { return this.activityName; }
            }

            internal override Guid ActivityId
            {
                get { return this.activityId; }
            }

            internal override string Type
            {
                get { return this.type; }
            }

            internal override ActivityInstanceStatus Status
            {
                get { return this.status; }
            }

            internal override ActivityInstanceResult Result
            {
                get { return this.result; }
            }

            internal override object Value
            {
                get { return this.value; }
            }
        }
        internal override Guid ActivityId
        {
            get { return this.traceActivityId; }
        }


        internal override string Id
        {
            get { return this.id; }
        }

        public override string ToString()
        {
            // Uses the activity name, so ToString on a live record goes through the instance's own
            // ToString.
            return this.traceData.ActivityName;
        }

        internal override void WriteTo(XmlWriter writer)
        {
            // Invariant culture keeps the numbers free of culture-specific formatting, so the XML
            // reads the same on every machine.
            writer.WriteElementString("WorkflowInstanceId", this.traceData.WorkflowInstanceId.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("ActivityInstanceId", this.traceData.ActivityInstanceId.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("ActivityName", this.traceData.ActivityName);
            // The "D" format writes 32 hex digits separated by hyphens, with no braces.
            writer.WriteElementString("ActivityId", this.traceData.ActivityId.ToString("D"));
            writer.WriteElementString("Type", this.traceData.Type);
            // The Value element appears only when a value exists. It is missing after
            // deserialization when the original value was not primitive.
            if (this.traceData.Value != null)
            {
                writer.WriteElementString("Value", this.traceData.Value.ToString());
            }
            writer.WriteElementString("Status", this.traceData.Status.ToString());
            writer.WriteElementString("Result", this.traceData.Result.ToString());

            // The authenticated user is looked up when the record is written and is not stored in
            // the record, so it is not part of the serialized data.
            AuthenticatedUser authenticatedUser = SecurityManager.CurrentAuthenticatedUser;
            if (authenticatedUser != null)
            {
                writer.WriteElementString("AuthenticatedUser", authenticatedUser.ToString());
            }
        }

        /// <summary>
        /// Serializes a snapshot in place of traceData, so the live ActivityInstance is never
        /// written.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ActivityId", this.traceActivityId);
            info.AddValue("Id", this.id);
            info.AddValue("TraceData", new SerializableActivityInstanceTraceRecordData(this.traceData));
        }
    }
}
