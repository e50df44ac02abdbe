/*
 * Data contract for one data view result. It echoes the view's id, name and parameters alongside a
 * status and the data, which is what IResponse.Content returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    using SelleZo.Sequence.DataStreams.Runtime;

    [DataContract]
    public sealed class DataViewResponse : IResponse
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "statusDescription")]
        public string StatusDescription { get; set; }

        /// <summary>
        /// Unlike the request types, this is a plain settable property with no lazy creation, so it
        /// stays null until assigned.
        /// </summary>
        [DataMember(Name = "parameters")]
        public IDictionary<string, object> Parameters { get; set; }

        [DataMember(Name = "data")]
        public object Data { get; set; }

        object IResponse.Content
        {
            get
            {
                return this.Data;
            }
        }
    }
}
