/*
 * Input for a team leader's reassignment of case tasks. Group, tasks and target user ids are
 * public settable properties. The team leader id is set only through the public constructor and
 * readable only inside this assembly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.HotOperations.Properties;
using SelleZo.Sequence.HotOperations.Runtime;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Operations
{
    public sealed class TeamLeaderReassignTasksToUserOperationParameters
    {
        public TeamLeaderReassignTasksToUserOperationParameters(int teamLeaderId)
        {
            // Zero and negative ids are rejected with ArgumentException, so an instance from this
            // constructor always has a TeamLeaderId greater than 0.
            if (teamLeaderId <= 0)
            {
                throw new ArgumentException(@"The parameter teamLeaderId must represent an actual user, the value should be larger than 0 (zero).");
            }
            this.TeamLeaderId = teamLeaderId;
        }

        /// <summary>
        /// Leaves TeamLeaderId null; only code in this assembly can build an instance without a
        /// team leader.
        /// </summary>
        internal TeamLeaderReassignTasksToUserOperationParameters()
        {
        }

        public int GroupId { get; set; }

        public IEnumerable<CaseTask> CaseTasks { get; set; }

        /// <summary>
        /// Target users for the reassigned tasks; the list is taken as given, with no check here on
        /// null or empty.
        /// </summary>
        public IList<int> UserIds { get; set; }

        /// <summary>
        /// Nullable so the internal constructor can leave it unset while the public one always
        /// fills it.
        /// </summary>
        internal int? TeamLeaderId { get; set; }
    }
}
