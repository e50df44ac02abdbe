using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence
{
    /// <summary>
    /// What expressions see of a workflow instance: its variables, statistics and the views of
    /// its activities by name. Built over a definition alone, it has no Owner and no values.
    /// </summary>
    public sealed class WorkflowView
    {
        private readonly WorkflowInstance owner;
        private readonly Workflow workflow;

        public WorkflowView(WorkflowInstance owner)
        {
            this.owner = owner;
            this.workflow = owner == null ? null : owner.Workflow;
        }

        public WorkflowView(Workflow workflow)
        {
            this.workflow = workflow;
        }

        internal WorkflowInstance Owner
        {
            get { return owner; }
        }

        public Workflow Workflow
        {
            get { return workflow; }
        }

        /// <summary>
        /// The id of the instance the view is over (the allocation traces of part 010 name it).
        /// </summary>
        public long WorkflowInstanceId
        {
            get { return owner.Id; }
        }

        /// <summary>
        /// The id of the master workflow instance of the instance the view is over.
        /// </summary>
        public long MasterWorkflowInstanceId
        {
            get { return owner.MasterWorkflowInstanceId; }
        }

        [WorkflowVariableDictionaryExpressionNormalizer]
        public IDictionary<string, object> Variables
        {
            get { return owner == null ? null : owner.Variables; }
        }

        /// <summary>
        /// Expressions read it as a <see cref="WorkflowStatisticsDictionary"/>.
        /// </summary>
        [WorkflowStatisticsDictionaryExpressionNormalizer]
        public IDictionary<string, double> Statistics
        {
            get
            {
                if (owner == null)
                {
                    return null;
                }
                IDictionary<string, double> statistics = owner.Statistics;
                return statistics == null || statistics is WorkflowStatisticsDictionary ? statistics : new WorkflowStatisticsDictionary(statistics);
            }
        }

        /// <summary>
        /// The latest instance of the named activity.
        /// </summary>
        public ActivityView Activity(string activityName)
        {
            return ActivityScope(activityName).LastOrDefault();
        }

        internal ActivityView Activity(ActivityInstance activityInstance)
        {
            return activityInstance == null ? null : activityInstance.GetView();
        }

        /// <summary>
        /// All instances of the named activity in this workflow instance.
        /// </summary>
        public ActivityViewEnumerable ActivityScope(string activityName)
        {
            Activity activity = workflow.GetActivityByName(activityName);
            if (activity == null)
            {
                throw Utility.ThrowUtil.ActivityDoesNotExist(activityName);
            }
            return CreateScope(activity);
        }

        internal ActivityViewEnumerable CreateScope(Activity activity)
        {
            IEnumerable<ActivityInstance> instances = owner == null
                ? Enumerable.Empty<ActivityInstance>()
                : owner.ActivityInstances.Where(i => i.Activity.Id == activity.Id);
            return new ActivityViewEnumerable(activity, this, instances);
        }
    }
}
