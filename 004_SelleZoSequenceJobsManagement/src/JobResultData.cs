using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// Serves as a data transfer contract for the job result.
    /// </summary>
    [DataContract(Name = "JobResult")]
    public enum JobResultData
    {
        /// <summary>
        /// The job has not run.
        /// </summary>
        [EnumMember]
        Unknown = 0x0,

        /// <summary>
        /// The job succeeded.
        /// </summary>
        [EnumMember]
        Succeeded = 0x1,

        /// <summary>
        /// The job was canceled.
        /// </summary>
        [EnumMember]
        Canceled = 0x2,

        /// <summary>
        /// The job failed with an error.
        /// </summary>
        [EnumMember]
        Faulted = 0x3
    }
}
