/*
 * Message list for one group. Settings, rows and per-column values come from the group message
 * services, which are resolved on the engine on each read. PrepareSettings runs the base step,
 * then copies every search, date, period, space and filter field of the request plus the group id
 * and cascade flag. It also sets propagation fields to global variable names and always includes
 * reminders.
 */
using SelleZo.Sequence.Views;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    class GroupMessagesViewService : ListViewService<GroupMessagesViewRequest, ViewResponse>
    {
        internal GroupMessagesViewService(ConfigurableService owner, GroupMessagesViewRequest request)
            : base(owner, request)
        { }

        IGroupMessagesViewService GroupMessagesView
        {
            get { return Engine.GetService<IGroupMessagesViewService>(); }
        }

        IGroupMessagesColumnValuesViewService GroupMessagesColumnValues
        {
            get { return Engine.GetService<IGroupMessagesColumnValuesViewService>(); }
        }

        protected override ViewSettings CreateSettings()
        {
            // The as-cast returns null if the engine's settings are not GroupMessagesViewSettings;
            // PrepareSettings would then throw on its first assignment.
            return GroupMessagesView.CreateViewSettings() as GroupMessagesViewSettings;
        }

        protected override ObjectDataReader GetView()
        {
            return GroupMessagesView.GetView(Settings) as ObjectDataReader;
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return GroupMessagesColumnValues.GetColumnValues(columnName, Settings);
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            var viewSettings = Settings as GroupMessagesViewSettings;
            viewSettings.MessageInstanceViewType = DataRequest.MessageInstanceViewType;
            viewSettings.MessageInstanceViewItemType = DataRequest.MessageInstanceViewItemType;
            viewSettings.SearchString = DataRequest.SearchString;
            viewSettings.SearchFrom = DataRequest.SearchFrom;
            viewSettings.SearchSubject = DataRequest.SearchSubject;
            viewSettings.SearchBody = DataRequest.SearchBody;
            viewSettings.ToDate = DataRequest.ToDate;
            viewSettings.Period = DataRequest.Period;
            viewSettings.FromDate = DataRequest.FromDate;
            viewSettings.WorkflowSpaceId = DataRequest.WorkflowSpaceId;
            // Only the names of the global variables are passed, not the variable objects used by
            // the instance views.
            viewSettings.PropagationFields = VariablesUtil.GetGlobalVariables().Select(t => t.Name).ToArray();
            viewSettings.GroupId = DataRequest.GroupId;
            viewSettings.CascadeDown = DataRequest.CascadeDown;
            viewSettings.FilterFields = DataRequest.FilterFields;
            viewSettings.Period = DataRequest.Period;
            viewSettings.FilterExpression = DataRequest.FilterExpression;
            // Always true, whatever the request says.
            viewSettings.IncludeReminders = true;
        }
    }
}
