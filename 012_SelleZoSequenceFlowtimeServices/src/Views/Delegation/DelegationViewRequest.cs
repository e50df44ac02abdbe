/*
 * Data-contract list request that adds a history flag and a target user id.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views.Delegation
{
    [DataContract]
    public class DelegationViewRequest : ListViewRequest
    {
        [DataMember]
        public bool ShowHistory { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
