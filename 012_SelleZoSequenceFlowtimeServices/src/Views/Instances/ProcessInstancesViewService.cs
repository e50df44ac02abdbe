/*
 * Lists the instances of one workflow space. Three engine services are resolved on every property
 * read. The instances view service builds the settings and reads the rows. The column-values
 * service answers per-column value requests against the same Settings. The definition service
 * finds the space for quick search. PrepareSettings copies request state into the settings and
 * turns quick-search entries into field objects. CreateDataResponse returns a response bound to
 * the same space.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Views;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Instances
{
    class ProcessInstancesViewService : ListViewService<ProcessInstancesViewRequest, ViewResponse>
    {
        internal ProcessInstancesViewService(ConfigurableService owner, ProcessInstancesViewRequest request)
            : base(owner, request)
        { }

        IWorkflowInstancesViewService WorkflowInstancesViewService
        {
            get { return Engine.GetService<IWorkflowInstancesViewService>(); }
        }

        IWorkflowInstancesColumnValuesViewService WorkflowInstancesColumnValuesService
        {
            get { return Engine.GetService<IWorkflowInstancesColumnValuesViewService>(); }
        }

        IWorkflowDefinitionService WorkflowDefinitionService
        {
            get { return Engine.GetService<IWorkflowDefinitionService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            var service = WorkflowInstancesViewService.CreateViewSettings();

            return service as ViewSettings;
        }

        protected override ObjectDataReader GetView()
        {
            return WorkflowInstancesViewService.GetView(Settings) as ObjectDataReader;
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return WorkflowInstancesColumnValuesService.GetColumnValues(columnName, Settings);
        }

        protected override ViewResponse CreateDataResponse()
        {
            // The same id goes through Guard.ArgumentNotNullOrEmpty here, in PrepareSettings and
            // again in the response constructor.
            Guard.ArgumentNotNullOrEmpty("WorkflowSpaceId", DataRequest.WorkflowSpaceId);

            return new ProcessInstancesViewResponse(Owner, DataRequest.WorkflowSpaceId, DataRequest.ContextMenuId);
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            
            Guard.ArgumentNotNullOrEmpty("WorkflowSpaceId", DataRequest.WorkflowSpaceId);

            // If the settings are not WorkflowInstancesViewSettings, the as-cast gives null and
            // the next assignment throws NullReferenceException.
            var viewSettings = Settings as WorkflowInstancesViewSettings;
            viewSettings.WorkflowInstanceState = DataRequest.WorkflowInstanceState;
            viewSettings.WorkflowSpaceId = DataRequest.WorkflowSpaceId;
            // Propagation uses the requested space's own variables as full objects.
            // UserInstancesViewService uses global variables instead, and the message views use
            // only variable names.
            viewSettings.PropagationFields = VariablesUtil.GetWorkflowVariables(DataRequest.WorkflowSpaceId).ToArray();
            viewSettings.SearchString = DataRequest.SearchString;
            viewSettings.FilterFields = DataRequest.FilterFields;
            viewSettings.FilterExpression = DataRequest.FilterExpression;

            SelleZo.Sequence.WorkflowSpace workflowSpace;

            // Quick search is applied only when the request has at least one entry and the space
            // is found; otherwise QuickSearchFields keeps whatever CreateSettings gave it.
            if (DataRequest.QuickSearchFields != null && DataRequest.QuickSearchFields.Count > 0 && WorkflowDefinitionService.TryGetWorkflowSpace(DataRequest.WorkflowSpaceId, out workflowSpace))
            {
                // Only fields marked CanSearch can be matched, so an entry aimed at any other
                // field is dropped.
                var workflowSpaceFields = new List<WorkflowQuickSearchField>(workflowSpace.QuickSearchFields.Where(f => f.CanSearch));
                var quickSearchFields = new Dictionary<WorkflowQuickSearchField, object>();

                foreach (var item in DataRequest.QuickSearchFields)
                {
                    // Entries with a null value, or a value whose ToString is empty, are skipped.
                    if (item.Value != null && item.Value.ToString().Length > 0)
                    {
                        // The first searchable field whose FieldValue text equals the key,
                        // ignoring case, wins; a key that matches no field is dropped.
                        var workflowSpaceField = workflowSpaceFields.FirstOrDefault(sf => sf.FieldValue.ToString().Equals(item.Key, StringComparison.OrdinalIgnoreCase));

                        if (workflowSpaceField != null)
                        {
                            // Example: request entries amount=5 and Region="" against a searchable
                            // field whose FieldValue prints Amount yield one entry mapping that
                            // field to 5. Two request keys that differ only in case hit the same
                            // field, and Add then throws ArgumentException.
                            quickSearchFields.Add(workflowSpaceField, item.Value);
                        }
                    }
                }

                // The map is replaced even when no entry matched, leaving it empty.
                viewSettings.QuickSearchFields = quickSearchFields;
            }
        }
    }
}
