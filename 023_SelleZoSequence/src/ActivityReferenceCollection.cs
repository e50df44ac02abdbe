/*
 * Holds an element's activity references and can remove one by the id of the activity it points
 * to.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence
{
    [Serializable]
    public sealed class ActivityReferenceCollection : WorkflowElementCollection<ActivityReference>
    {
        public ActivityReferenceCollection(string qualifiedName, WorkflowElement owner)
            : base(qualifiedName, owner)
        {
        }

        private ActivityReferenceCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Removes the reference to the activity with the given id; false when there is none.
        /// </summary>
        public bool Remove(Guid activityId)
        {
            foreach (ActivityReference reference in this)
            {
                if (reference.ToId == activityId)
                {
                    // Returns at once, so only the first matching reference goes and enumeration
                    // never continues after the change.
                    return Remove(reference);
                }
            }

            // Also false for an empty collection.
            return false;
        }
    }
}
