/*
 * Lists workflow templates for a ProcessesViewRequest. IWorkflowTemplatesViewService, resolved on
 * each read, builds the settings and reads the rows. PrepareSettings copies the category and name
 * search, plus paging and sorting, from the request. Rows are answered through a
 * BasedColumnsViewResponse bound to the request's context menu id.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views.Processes
{
    class ProcessesViewService : ViewService<ProcessesViewRequest, ViewResponse>
    {
        public ProcessesViewService(ConfigurableService owner, ProcessesViewRequest request)
            : base(owner, request)
        {
        }

        IWorkflowTemplatesViewService WorkflowTemplatesViewService
        {
            get { return Engine.GetService<IWorkflowTemplatesViewService>(); }
        }

        protected override ObjectDataReader GetView()
        {
            return WorkflowTemplatesViewService.GetView(Settings) as ObjectDataReader;
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();

            // The as-cast is null, and the next line throws, if the created settings are not
            // WorkflowTemplatesViewSettings.
            var viewSettings = Settings as WorkflowTemplatesViewSettings;
            viewSettings.CategoryId = DataRequest.CategoryId;
            viewSettings.SearchWorkflowName = DataRequest.SearchWorkflowName;

            // Paging and sorting are copied here explicitly, because this class derives from
            // ViewService rather than ListViewService.
            viewSettings.PageSize = DataRequest.PageSize;
            viewSettings.PageNum = DataRequest.PageNum;
            viewSettings.SortField = DataRequest.SortField;
            viewSettings.SortDirection = DataRequest.SortDirection;
        }

        protected override ViewSettings CreateSettings()
        {
            return WorkflowTemplatesViewService.CreateViewSettings();
        }

        protected override ViewResponse CreateDataResponse()
        {
            return new BasedColumnsViewResponse(Owner, DataRequest.ContextMenuId);
        }
    }
}
