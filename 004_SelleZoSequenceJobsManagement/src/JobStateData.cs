using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// Serves as the data transfer contract for the job state.
    /// </summary>
    [DataContract(Name = "JobState")]
    public enum JobStateData
    {
        /// <summary>
        /// The state of the job is unknown.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// The job is ready to run.
        /// </summary>
        [EnumMember]
        Ready = 1,

        /// <summary>
        /// The job is in a queue waiting for a scheduler.
        /// </summary>
        [EnumMember]
        Queued = 2,

        /// <summary>
        /// The job is executing.
        /// </summary>
        [EnumMember]
        Running = 3,

        /// <summary>
        /// The job is attempting to stop.
        /// </summary>
        [EnumMember]
        Stopping = 4,

        /// <summary>
        /// Job is scheduled to recycle.
        /// </summary>
        [EnumMember]
        RecyclePending = 5,

        /// <summary>
        /// Job is temporarily suspended.
        /// </summary>
        [EnumMember]
        Suspended = 6,

        /// <summary>
        /// Job is turned off.
        /// </summary>
        [EnumMember]
        Disabled = 7
    }
}
