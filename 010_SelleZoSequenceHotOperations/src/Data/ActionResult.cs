using System;

namespace SelleZo.Sequence.HotOperations.Data
{
    /// <summary>
    /// The outcome of a data provider action on one task or case: the task or case id and the
    /// reason the action failed for it (None when it succeeded).
    /// </summary>
    [Serializable]
    internal sealed class ActionResult
    {
        public long Id { get; set; }

        public ActionResultReason Reason { get; set; }

        /// <summary>
        /// The reason code the data provider reads back for each task or case; 0 is success.
        /// </summary>
        public enum ActionResultReason
        {
            None = 0
        }
    }
}
