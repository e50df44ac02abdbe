/*
 * Filtered list request shared by both instance views, adding an instance-state filter and
 * free-text search.
 */
using System.Runtime.Serialization;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    [DataContract]
    public class BaseInstancesViewRequest : FilteredListViewRequest
    {
        [DataMember]
        public WorkflowInstanceViewStatus WorkflowInstanceState { get; set; }

        [DataMember]
        public string SearchString { get; set; }
    }
}
