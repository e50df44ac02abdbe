/*
 * Data contract for a failed request: a status code, its description and a message, the message
 * being what IResponse.Content returns. The class is not sealed, so other response types can
 * derive from it.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    using SelleZo.Sequence.DataStreams.Runtime;

    [DataContract]
    public class ErrorResponse : IResponse
    {
        [DataMember(Name = "status")]
        public int Status
        {
            get;
            set;
        }

        [DataMember(Name = "statusDescription")]
        public string StatusDescription
        {
            get;
            set;
        }

        [DataMember(Name = "message")]
        public string Message
        {
            get;
            set;
        }

        object IResponse.Content
        {
            get
            {
                return this.Message;
            }
        }
    }
}
