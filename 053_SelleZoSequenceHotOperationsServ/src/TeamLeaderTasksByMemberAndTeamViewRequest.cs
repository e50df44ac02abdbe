/*
 * Extends the team-member request with a board view type, a member id and a team id, and copies
 * them into the view settings after the base copy has run.
 */
using SelleZo.Sequence.HotOperations.Views;
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations.Services
{
    [DataContract]
    public class TeamLeaderTasksByMemberAndTeamViewRequest :  TeamMemberTasksViewRequest
    {
        /// <summary>
        /// DataContractSerializer also serializes non-public DataMember properties, so these
        /// internal values still travel in the request.
        /// </summary>
        [DataMember]
        internal string AssignedDynamicTasksBoardViewType
        {
            get;
            set;
        }

        [DataMember]
        internal int TeamMemberId
        {
            get;
            set;
        }
        
        [DataMember]
        public int TeamId
        {
            get;
            set;
        }
        
        protected override void CopyToViewSettings(AssignedDynamicTasksViewSettings settings, IServiceProvider provider)
        {
            base.CopyToViewSettings(settings, provider);

            // Enum.TryParse ignores case here; for a null or unknown name, result stays at the
            // enum's zero value, and that value is what gets stored.
            AssignedDynamicTasksBoardViewType result;
            Enum.TryParse(this.AssignedDynamicTasksBoardViewType, true, out result);
            settings.AssignedDynamicTasksBoardViewType = result;
            settings.TeamMemberId = TeamMemberId;
            settings.TeamId = TeamId;
        }
    }
}
