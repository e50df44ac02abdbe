/*
 * Instance request scoped to one workflow space, with optional quick-search values keyed by field
 * name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    [DataContract]
    public class ProcessInstancesViewRequest: BaseInstancesViewRequest
    {
        public ProcessInstancesViewRequest()
        {
            // Guid.Empty marks an unset space; the service passes this id to
            // Guard.ArgumentNotNullOrEmpty before using it.
            WorkflowSpaceId = Guid.Empty;
            QuickSearchFields = null;
        }

        [DataMember]
        public Guid WorkflowSpaceId { get; set; }

        [DataMember]
        public IDictionary<string, object> QuickSearchFields { get; set; }
    }
}
