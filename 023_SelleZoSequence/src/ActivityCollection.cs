/*
 * Holds a workflow's activities and finds one by id. Its items are not filled here: when the base
 * collection asks for persisted items, they are loaded from the workflow definition load service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The activities of a workflow, looked up by id.
    /// </summary>
    [Serializable]
    public sealed class ActivityCollection : WorkflowElementCollection<Activity>, IPersistedWorkflowElementCollection
    {
        public ActivityCollection(string qualifiedName, Workflow owner)
            : base(qualifiedName, owner)
        {
        }

        internal ActivityCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Compares each item's Id in turn, so a lookup is one linear pass. An id no activity has
        /// gives null, not an exception.
        /// </summary>
        public Activity this[Guid activityId]
        {
            get
            {
                foreach (Activity activity in Items)
                {
                    if (activity.Id == activityId)
                    {
                        return activity;
                    }
                }
                return null;
            }
        }

        protected override ICollection<Activity> LoadPersistedItems()
        {
            ICollection<Activity> items = CreateItemsCollection();
            // The load service fills the fresh collection in place. Owner is cast to Workflow,
            // which holds because the public constructor only accepts a Workflow owner.
            Owner.Context.Provider.GetService<IWorkflowDefinitionLoadService>().LoadActivities((Workflow)Owner, items);
            return items;
        }
    }
}
