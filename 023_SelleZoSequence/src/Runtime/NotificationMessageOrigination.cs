namespace SelleZo.Sequence.Runtime
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Indicates notification message origination from message producer.
    /// </summary>
    [DataContract]
    public enum NotificationMessageOrigination
    {
        /// <summary>
        /// Local origination.
        /// </summary>
        [EnumMember]
        Local,
        /// <summary>
        /// Remote origination.
        /// </summary>
        [EnumMember]
        Remote,
    }
}
