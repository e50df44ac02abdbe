using System;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Views
{
    // The settings of the hot operations views, which the data providers read
    // and the services fill.

    /// <summary>
    /// A view of one hot operations solution: its solution and workflow space, and the variables
    /// whose columns the view adds.
    /// </summary>
    [Serializable]
    public class HotOperationViewSettings : ViewSettings
    {
        public Guid SolutionId { get; set; }

        public Guid MasterWorkflowSpaceId { get; set; }

        public WorkflowVariable[] PropagationFields { get; set; }

        /// <summary>
        /// The group the view is read for (an operations manager group or a team).
        /// </summary>
        public int groupId { get; set; }

        /// <summary>
        /// The solution's root resource group.
        /// </summary>
        public int RootGroupId { get; set; }

        /// <summary>
        /// Whether the view adds the columns of the propagated variables.
        /// </summary>
        public bool IncludePropagation { get; set; }
    }

    public enum HotCasesViewType : byte
    {
        SingleTask
    }

    public enum DynamicTasksViewType : byte
    {
        Unassigned
    }

    public enum AssignedDynamicTasksViewType : byte
    {
        TeamMemberTasks
    }

    public enum AllocatedDynamicTasksViewType : byte
    {
        AllocatedToUser
    }

    public enum AssignedDynamicTasksBoardViewType
    {
        Default,
        Focused
    }

    /// <summary>
    /// The cases of a group; the status texts name the pending, in-process and done states (and
    /// a case in many groups when aggregated).
    /// </summary>
    [Serializable]
    public class HotCasesViewSettings : HotOperationViewSettings
    {
        public HotCasesViewType HotCasesViewType { get; set; }

        public bool Aggregated { get; set; }

        public string PendingRs { get; set; }

        public string InProcessRs { get; set; }

        public string DoneRs { get; set; }

        public string ManyGroupsRs { get; set; }
    }

    [Serializable]
    public class DynamicTasksViewSettings : HotOperationViewSettings
    {
        public DynamicTasksViewType DynamicTasksViewType { get; set; }

        public bool Aggregated { get; set; }

        public string PendingRs { get; set; }

        public string InProcessRs { get; set; }

        public string DoneRs { get; set; }

        public string ManyGroupsRs { get; set; }
    }

    /// <summary>
    /// The tasks assigned to a team member (the user unless a member is named), within a team
    /// when one is named.
    /// </summary>
    [Serializable]
    public class AssignedDynamicTasksViewSettings : HotOperationViewSettings
    {
        public int UserId { get; set; }

        public int? TeamMemberId { get; set; }

        public int? TeamId { get; set; }

        public AssignedDynamicTasksViewType AssignedDynamicTasksViewType { get; set; }

        public AssignedDynamicTasksBoardViewType AssignedDynamicTasksBoardViewType { get; set; }
    }

    /// <summary>
    /// The tasks a team leader (the user) allocated in a group.
    /// </summary>
    [Serializable]
    public class AllocatedDynamicTasksViewSettings : HotOperationViewSettings
    {
        public int UserId { get; set; }

        public AllocatedDynamicTasksViewType AllocatedDynamicTasksViewType { get; set; }
    }

    /// <summary>
    /// The hot operations solutions of a user.
    /// </summary>
    [Serializable]
    public class HotOperationSolutionsViewSettings : ViewSettings
    {
        public int HotOperationUserId { get; set; }
    }

    /// <summary>
    /// The groups under a group in which a user holds a role.
    /// </summary>
    [Serializable]
    public class HotOperationSolutionGroupsViewSettings : ViewSettings
    {
        public int HotOperationUserId { get; set; }

        public int GroupId { get; set; }

        public string RoleName { get; set; }
    }
}
