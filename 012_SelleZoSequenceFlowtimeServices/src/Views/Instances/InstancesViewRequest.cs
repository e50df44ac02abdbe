/*
 * Adds the view type that UserInstancesViewService copies into WorkflowInstancesViewSettings.
 */
using SelleZo.Sequence.Views;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    [DataContract]
    public class InstancesViewRequest : BaseInstancesViewRequest
    {
        [DataMember]
        public WorkflowInstancesViewType ViewType { get; set; }
    }
}
