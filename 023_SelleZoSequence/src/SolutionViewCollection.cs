using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The views of a solution.
    /// </summary>
    [Serializable]
    public sealed class SolutionViewCollection : WorkflowElementCollection<SolutionView>
    {
        public SolutionViewCollection(string qualifiedName, Solution owner)
            : base(qualifiedName, owner)
        {
        }

        private SolutionViewCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
