/*
 * Supplies the team-member tasks grid from the engine's assigned dynamic tasks services.
 * CreateSettings gets a fresh settings object from the view service. PrepareSettings then lets the
 * request copy its fields into it after the base preparation. GetView and GetColumnValuesData both
 * read using those same Settings, so rows and column values reflect the same filter. Both services
 * are looked up on the engine at every access, not cached.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations.Services
{
    internal class TeamMemberTasksViewService : HotOperationsListViewService<TeamMemberTasksViewRequest, ViewResponse>
    {
        internal TeamMemberTasksViewService(ConfigurableService owner, TeamMemberTasksViewRequest request) : base(owner, request) { }

        private IAssignedDynamicTasksViewService DynamicTasksViewService
        {
            get
            {
                return this.Engine.GetService<IAssignedDynamicTasksViewService>();
            }
        }

        private IAssignedDynamicTasksColumnValuesViewService AssignedDynamicTasksColumnValuesViewService
        {
            get
            {
                return this.Engine.GetService<IAssignedDynamicTasksColumnValuesViewService>();
            }
        }

        protected override ViewSettings CreateSettings()
        {
            return DynamicTasksViewService.CreateViewSettings();
        }

        protected override ObjectDataReader GetView()
        {
            return DynamicTasksViewService.GetView(this.Settings);
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return this.AssignedDynamicTasksColumnValuesViewService.GetColumnValues(columnName, this.Settings);
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            // Runs after base.PrepareSettings, so the request's values are written into the
            // settings last.
            this.DataRequest.Prepare(this.Settings, this.Engine);
        }
    }
}
