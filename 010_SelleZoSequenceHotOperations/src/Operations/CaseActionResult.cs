/*
 * Serializable per-case outcome with settable CaseId, Status and Failed. It is built either from a
 * data-layer ActionResult or as a plain success for a case id.
 */
using System;
using System.Xml.Serialization;
using SelleZo.Sequence.HotOperations.Data;
using ActionFailReasons = SelleZo.Sequence.HotOperations.Data.ActionResult.ActionResultReason;

namespace SelleZo.Sequence.HotOperations.Operations
{
    [Serializable]
    public sealed class CaseActionResult
    {
        /// <summary>
        /// Leaves every property at its default, so serializers and object initializers can create
        /// instances.
        /// </summary>
        public CaseActionResult()
        {
        }

        /// <summary>
        /// Status is the reason enum's name, and Failed is true for any reason other than None.
        /// </summary>
        internal CaseActionResult(ActionResult actionResult)
        {
            CaseId = actionResult.Id;
            Status = actionResult.Reason.ToString();
            Failed = actionResult.Reason != ActionFailReasons.None;
        }

        /// <summary>
        /// Marks the case as succeeded with the fixed status text "Succeeded".
        /// </summary>
        internal CaseActionResult(long id)
        {
            CaseId = id;
            Status = "Succeeded";
            Failed = false;
        }

        public long CaseId { get; set; }

        public string Status { get; set; }

        public bool Failed { get; set; }
    }
}
