/*
 * Lazily turns a stream of activity instance metadata into opened activity instances, opening each
 * one's workflow instance from a second metadata stream. Workflow instances are opened on demand
 * and cached by id. The workflow stream is read forward only as far as the id being sought.
 * Because that stream never moves back, an id is found only if it was cached earlier or appears
 * later in the stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    internal sealed class ActivityInstanceEnumerator : IEnumerator, IEnumerator<ActivityInstance>
    {
        private IEnumerator<ActivityInstanceMetadata> activityInstancesMetadata;
        private IEnumerator<WorkflowInstanceMetadata> workflowInstancesMetadata;
        private IWorkflowEngine engine;
        private IDictionary<long, WorkflowInstance> workflowInstances;
        private ActivityInstance current;

        internal ActivityInstanceEnumerator(
            IEnumerable<ActivityInstanceMetadata> activityInstancesMetadata,
            IEnumerable<WorkflowInstanceMetadata> workflowInstancesMetadata,
            IWorkflowEngine engine)
        {
            Guard.ArgumentNotNull("activityInstancesMetadata", activityInstancesMetadata);
            Guard.ArgumentNotNull("workflowInstancesMetadata", workflowInstancesMetadata);
            Guard.ArgumentNotNull("engine", engine);

            this.activityInstancesMetadata = activityInstancesMetadata.GetEnumerator();
            this.workflowInstancesMetadata = workflowInstancesMetadata.GetEnumerator();
            this.engine = engine;
        }

        /// <summary>
        /// Moves past any entry whose opening throws UnauthorizedAccessException, so those
        /// instances are silently left out. Returns false when the activity stream ends.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            while (activityInstancesMetadata.MoveNext())
            {
                try
                {
                    WorkflowInstance workflowInstance = GetWorkflowInstance(activityInstancesMetadata.Current.WorkflowInstanceId);
                    current = ActivityInstance.Open(activityInstancesMetadata.Current, workflowInstance);
                    return true;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Reset is unsupported because the underlying enumerators are never rewound.
        /// </summary>
        void IEnumerator.Reset()
        {
            throw ThrowUtil.NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        ActivityInstance IEnumerator<ActivityInstance>.Current
        {
            get { return current; }
        }

        public void Dispose()
        {
            activityInstancesMetadata.Dispose();
            workflowInstancesMetadata.Dispose();
        }

        /// <summary>
        /// Example: with workflow ids 5, 7 and 9 and a request for 7, workflows 5 and 7 are opened
        /// and cached, and reading stops at 7. A later request for 5 comes from the cache, while a
        /// request for 9 resumes reading.
        /// </summary>
        private WorkflowInstance GetWorkflowInstance(long workflowInstanceId)
        {
            if (workflowInstances == null)
                workflowInstances = new Dictionary<long, WorkflowInstance>();

            WorkflowInstance instance = null;

            if (!workflowInstances.TryGetValue(workflowInstanceId, out instance))
            {
                while (workflowInstancesMetadata.MoveNext())
                {
                    instance = WorkflowInstance.Open(workflowInstancesMetadata.Current, engine);
                    workflowInstances[workflowInstancesMetadata.Current.Id] = instance;

                    if (workflowInstanceId == workflowInstancesMetadata.Current.Id)
                        break;
                }
            }

            return instance;
        }
    }
}
