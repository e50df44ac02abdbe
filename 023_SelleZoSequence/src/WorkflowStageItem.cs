using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// One stage of a stage set: the name an instance's Stage holds and the share of the work done
    /// when the instance reaches it.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStageItem
    {
        public string Name { get; set; }

        public int? Percentage { get; set; }
    }
}
