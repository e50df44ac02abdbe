/*
 * TaskActivityView is a form-activity view that adds the activity's tasks as TaskView objects.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
    [Designer("SelleZo.Sequence.Design.Expressions.TaskActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class TaskActivityView : FormActivityView
    {
        public TaskActivityView(TaskActivity activity)
            : base(activity)
        {
        }

        public IEnumerable<TaskView> Tasks
        {
            get
            {
                // Only TaskInstance messages are kept; the query is lazy, so each enumeration
                // builds new TaskView wrappers from the current MessagesInstances.
                return Owner.MessagesInstances.OfType<TaskInstance>().Select(m => new TaskView(m));
            }
        }
    }
}
