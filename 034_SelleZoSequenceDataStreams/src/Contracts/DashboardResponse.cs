/*
 * Data contract for a dashboard result: a status code, status text and the dashboard object, which
 * is also what IResponse.Content returns.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    using SelleZo.Sequence.DataStreams.Runtime;

    [DataContract]
    public sealed class DashboardResponse : IResponse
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

        [DataMember(Name = "dashboard")]
        public object Dashboard
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit implementation, so Content is only visible through IResponse.
        /// </summary>
        object IResponse.Content
        {
            get
            {
                return this.Dashboard;
            }
        }
    }
}
