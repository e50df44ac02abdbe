/*
 * Message request narrowed to one group, with a cascade flag passed straight to the settings.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    [DataContract]
    public class GroupMessagesViewRequest : MessagesViewRequest
    {
        [DataMember]
        public int GroupId { get; set; }

        [DataMember]
        public bool CascadeDown { get; set; }
    }
}
