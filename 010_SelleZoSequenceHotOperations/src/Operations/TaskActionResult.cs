/*
 * Serializable per-task outcome of a hot operation, built either from a data-layer ActionResult or
 * as a plain success for a task id.
 */
using System;
using SelleZo.Sequence.HotOperations.Data;
using ActionFailedReason = SelleZo.Sequence.HotOperations.Data.ActionResult.ActionResultReason;
using SelleZo.Sequence.HotOperations.IntegrationEvents;

namespace SelleZo.Sequence.HotOperations.Operations
{

    [Serializable]
    public sealed class TaskActionResult
    {
        public TaskActionResult()
        {
        }

        internal TaskActionResult(ActionResult actionResult)
        {
            TaskId = actionResult.Id;
            Status = actionResult.Reason.ToString();
            // Failed is true only when Reason differs from the enum's default value; Status holds
            // the reason's name in both cases.
            Failed = actionResult.Reason != default(ActionFailedReason);
        }

        /// <summary>
        /// Success form: Status is the literal "Succeeded".
        /// </summary>
        internal TaskActionResult(long id)
        {
            TaskId = id;
            Status = "Succeeded";
            Failed = false;
        }

        public bool Failed { get; set; }
        public string Status { get; set; }
        public long TaskId { get; set; }
    }
}
