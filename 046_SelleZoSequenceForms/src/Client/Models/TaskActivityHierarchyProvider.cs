using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Messaging;
using System.Linq;

namespace SelleZo.Sequence.Forms.Client.Models
{
    /// <summary>
    /// Represents an activity hierarchy provider for hosting task activity instances in a WorkflowExplorer component tree view.
    /// </summary>
    public class TaskActivityHierarchyProvider : MessageActivityHierarchyProvider
    {
        private IGlobalResourceProvider resourceProvider;

        public TaskActivityHierarchyProvider(ActivityController controller)
            : base(controller)
        {
            this.resourceProvider = this.Container.GetService<IGlobalResourceProvider>();
        }

        public override void Populate(HierarchyItem parent, object model)
        {
            var activityInstance = (ActivityInstance)model;
            // The model must be an ActivityInstance whose activity implements IMessageActivity, or
            // these casts throw.
            var activity = (IMessageActivity)activityInstance.Activity;

            var activityItem = this.CreateActivityHierarchyItem(parent, activityInstance);

            // Populate the Queue and Message nodes.
            parent.Nodes.Add(activityItem);
            if (HasQueue(activityInstance))
            {
                var queue = new HierarchyItem();

                queue.Title = this.resourceProvider.GetResourceString("Queue");
                queue.Value = queue.Title;
                queue.IconId = "group.gif";
                queue.Tag = "QueueNode";

                activityItem.Nodes.Add(queue);

                // When a queue exists, the message nodes go under the Queue node instead of under
                // the activity.
                activityItem = queue;
            }

            this.PopulateMessageNodes(activityItem, activityInstance);
        }

        protected override HierarchyItem CreateActivityHierarchyItem(HierarchyItem parent, ActivityInstance activityInstance)
        {
            var item = base.CreateActivityHierarchyItem(parent, activityInstance);
            item.IconId = "task.gif";
            item.RtlIconId = "task_rtl.gif";
            if (this.Container.GetService<IWorkflowExplorer>().DisplayMode == WorkflowExplorerDisplayMode.SingleHosting)
            {
                // If the activity is fetched or has a queue, we drop the command because we dont want
                // the user to double-fetch a task that he is already working on.
                if ((activityInstance.FetchedById ?? 0) != 0 || HasQueue(activityInstance))
                    item.DefaultCommand = null;
            }
            return item;
        }

        private bool HasQueue(ActivityInstance activityInstance)
        {
            // Any queue-flagged task instance among the messages counts as a queue.
            return activityInstance.MessagesInstances.OfType<TaskInstance>().Any(t => t.IsQueue);
        }
    }
}
