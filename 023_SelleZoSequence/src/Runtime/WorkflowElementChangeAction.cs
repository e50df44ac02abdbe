/*
 * Lists the kinds of change that can be made to a workflow element, serializable by data contract.
 */
namespace SelleZo.Sequence.Runtime
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Each value carries EnumMember, so the data contract serializer writes it by its name.
    /// </summary>
    [DataContract]
    public enum WorkflowElementChangeAction
    {
        [EnumMember]
        Add,
        [EnumMember]
        Modify,
        [EnumMember]
        Delete,
        [EnumMember]
        Refresh,
    }
}
