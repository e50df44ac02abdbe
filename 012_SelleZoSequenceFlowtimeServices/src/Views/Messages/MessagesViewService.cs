/*
 * General message list view. IMessageViewService builds the settings and reads the rows, and
 * IMessagesColumnValuesViewService returns per-column values against the same Settings; both are
 * looked up on the engine on each read. PrepareSettings runs the base step and copies the
 * request's search, period, date, space and filter fields. It passes global variable names as
 * propagation fields and always includes reminders. It matches GroupMessagesViewService except for
 * the group id and cascade flag.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Views;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    class MessagesViewService : ListViewService<MessagesViewRequest, ViewResponse>
    {
        internal MessagesViewService(ConfigurableService owner, MessagesViewRequest request)
            : base(owner, request)
        { }

        IMessageViewService MessagesView
        {
            get { return Engine.GetService<IMessageViewService>(); }
        }

        IMessagesColumnValuesViewService MessagesColumnValues
        {
            get { return Engine.GetService<IMessagesColumnValuesViewService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            // If the settings are not MessagesViewSettings, the as-cast gives null and
            // PrepareSettings throws on its first assignment.
            return MessagesView.CreateViewSettings() as MessagesViewSettings;
        }

        protected override ObjectDataReader GetView()
        {
            return MessagesView.GetView(Settings) as ObjectDataReader;
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return MessagesColumnValues.GetColumnValues(columnName, Settings);
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            var viewSettings = Settings as MessagesViewSettings;
            viewSettings.MessageInstanceViewType = DataRequest.MessageInstanceViewType;
            viewSettings.MessageInstanceViewItemType = DataRequest.MessageInstanceViewItemType;
            viewSettings.SearchString = DataRequest.SearchString;
            viewSettings.SearchFrom = DataRequest.SearchFrom;
            viewSettings.SearchSubject = DataRequest.SearchSubject;
            viewSettings.SearchBody = DataRequest.SearchBody;
            viewSettings.Period = DataRequest.Period;
            // Both bounds come from the request, whose defaults span 1900-01-01 to
            // DateTime.MaxValue.
            viewSettings.ToDate = DataRequest.ToDate;
            viewSettings.FromDate = DataRequest.FromDate;
            viewSettings.WorkflowSpaceId = DataRequest.WorkflowSpaceId;
            // Propagation fields are variable names, taken from the global variables only.
            viewSettings.PropagationFields = VariablesUtil.GetGlobalVariables().Select(t => t.Name).ToArray();
            viewSettings.FilterFields = DataRequest.FilterFields;
            // Set to true regardless of the request.
            viewSettings.IncludeReminders = true;
            viewSettings.FilterExpression = DataRequest.FilterExpression;
        }
    }
}
