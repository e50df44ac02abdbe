using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents a collection of <see cref="SplitActivityCondition"/> objects.
    /// </summary>
    [Serializable]
    public sealed class SplitActivityConditionCollection : WorkflowElementCollection<SplitActivityCondition>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplitActivityConditionCollection"/> class.
        /// </summary>
        /// <param name="qualifiedName">The name of the collection in the
        /// workflow definition.</param>
        /// <param name="owner">The owner.</param>
        public SplitActivityConditionCollection(string qualifiedName, SplitActivity owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitActivityConditionCollection"/> class.
        /// </summary>
        /// <param name="info">The data necessary to serialize or deserialize an object.</param>
        /// <param name="context">Description of the source and destination
        /// of the specified serialized stream.</param>
        private SplitActivityConditionCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
