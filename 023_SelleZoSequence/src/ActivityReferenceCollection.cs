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
    }
}
