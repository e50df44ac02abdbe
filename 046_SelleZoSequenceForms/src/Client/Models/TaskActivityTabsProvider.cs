/*
 * Supplies a task activity's tab references to the tabbed-content base provider. The activity is
 * cast once in the constructor and shared by the multiple-tabs check and the tab list.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Forms.Activities;
using TaskActivity = SelleZo.Sequence.Forms.Activities.TaskActivity;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Client.Models
{
    /// <summary>
    /// Represents an activity hierarchy provider for hosting tabbed task activity content.
    /// </summary>
    public class TaskActivityTabsProvider : ActivityTabsProvider
    {
        private TaskActivity taskActivity;

        public TaskActivityTabsProvider(ActivityController controller)
            : base(controller)
        {
            // The field stays null when the hosted activity is not a TaskActivity, and multiple
            // tabs are then reported as unsupported.
            this.taskActivity = controller.ActivityInstance.Activity as TaskActivity;
        }

        protected override bool SupportsMultipleTabs
        {
            // A task with zero tabs yields false, and so does a non-task activity; a task with two
            // tabs yields true.
            get { return this.taskActivity != null && this.taskActivity.Tabs.Count > 0; }
        }

        protected override IEnumerable<ActivityReference> GetActivities()
        {
            return this.taskActivity.Tabs;
        }
    }
}
