/*
 * Data contract for the result of a data request: status fields plus one response per data view.
 * The collection itself is what IResponse.Content returns.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Threading;

namespace SelleZo.Sequence.DataStreams.Contracts
{
    using SelleZo.Sequence.DataStreams.Runtime;

    [DataContract]
    public sealed class DataResponse : IResponse
    {
        private Collection<IResponse> dataViews;

        [DataMember(Name = "dataViews")]
        public Collection<IResponse> DataViews
        {
            get
            {
                if (dataViews == null)
                {
                    // The collection is created on first read and has no setter, so the property
                    // never returns null. Racing first reads keep whichever instance
                    // CompareExchange stored first.
                    Interlocked.CompareExchange(ref dataViews, new Collection<IResponse>(), null);
                }

                return this.dataViews;
            }
        }
        
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "statusDescription")]
        public string StatusDescription { get; set; }

        object IResponse.Content
        {
            get
            {
                return this.DataViews;
            }
        }
    }
}
