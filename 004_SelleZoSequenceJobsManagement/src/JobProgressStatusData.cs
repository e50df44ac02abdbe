using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Management
{
    /// <summary>
    /// Serves as the data transfer contract for the job progress status.
    /// </summary>
    [DataContract(Name = "JobProgressStatus")]
    public sealed class JobProgressStatusData
    {
        /// <summary>
        /// Gets or sets the percentage complete.
        /// </summary>
        [DataMember]
        public int PercentComplete { get; set; }

        /// <summary>
        /// Gets or sets the progress status custom text.
        /// </summary>
        [DataMember]
        public string Status { get; set; }
    }
}
