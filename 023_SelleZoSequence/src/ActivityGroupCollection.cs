/*
 * Serializable collection of activity groups owned by a workflow. The private constructor lets
 * deserialization rebuild it through the base class.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence
{
    [Serializable]
    public sealed class ActivityGroupCollection : WorkflowElementCollection<ActivityGroup>
    {
        public ActivityGroupCollection(string qualifiedName, Workflow owner)
            : base(qualifiedName, owner)
        {
        }

        private ActivityGroupCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
