/*
 * Response for one workflow space's instance list. When the owner raises LoadColumns, the handler
 * supplies that space, looked up through IWorkflowDefinitionService, as the column arguments.
 * GetColumnsCollection then returns the owner's columns.
 */
using System;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Runtime;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    [DataContract]
    class ProcessInstancesViewResponse : BasedColumnsViewResponse
    {
        internal ProcessInstancesViewResponse(ConfigurableService owner, Guid workflowSapceId, string contextMenuId)
            : base(owner, contextMenuId)
        {
            Guard.ArgumentNotNullOrEmpty("WorkflowSpaceId", workflowSapceId);

            WorkflowSpaceId = workflowSapceId;

            // The id is assigned before the subscription, so the handler always reads the id that
            // passed the guard.
            Owner.LoadColumns += Owner_LoadColumns;
        }

        void Owner_LoadColumns(object sender, RetrieveColumnsArgumentsEventArgs e)
        {
            var service = WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();

            e.ColumnsArguments = new object[] { service.GetWorkflowSpace(WorkflowSpaceId) };
        }

        public Guid WorkflowSpaceId { get; private set; }

        protected override Views.ViewColumnsCollection GetColumnsCollection()
        {
            return this.Owner.Columns;
        }
    }
}
