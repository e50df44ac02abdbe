/*
 * Turns the hot-operation interface calls into calls on internal abstract methods that a concrete
 * subclass supplies. Each interface member is implemented explicitly and passes its arguments,
 * including out values, unchanged to the matching abstract member. `IDataProvider.Initialize`
 * builds the shared `DataProvider` from a configuration collection. Subclasses reach that provider
 * through `Provider`. `Initialize` therefore has to run before any operation whose override uses
 * `Provider`.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using SelleZo.Sequence.Data;

using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Data
{
    /// <summary>
    /// Implements both interfaces on one object, so the same instance that receives the
    /// configuration also serves the hot-operation calls. Subclasses only override the internal
    /// abstract members; callers outside the assembly see only the interface members.
    /// </summary>
    abstract class HotOperationDataProvider : IHotOperationDataProvider, IDataProvider
    {
        /// <summary>
        /// Holds null until `IDataProvider.Initialize` runs. After that it holds whatever
        /// `DataProviderFactory.Create` returned for the last configuration passed in.
        /// </summary>
        private DataProvider provider;

        protected HotOperationDataProvider()
        {
        }

        /// <summary>
        /// Read-only to subclasses. It returns null if `Initialize` has not been called yet, so any
        /// override that dereferences it needs the initialization step to have happened first.
        /// </summary>
        protected DataProvider Provider
        {
            get
            {
                return this.provider;
            }
        }

        /// <summary>
        /// The policy is chosen by the subclass. The explicit
        /// `IHotOperationDataProvider.ErrorDetection` property below returns it unchanged, so
        /// callers get the implementation's own retry rules.
        /// </summary>
        internal abstract IRetryErrorDetectionPolicy ErrorDetection { get; }

        #region IDataProvider

        /// <summary>
        /// Each call builds a new provider from `config` and replaces the previous one. Nothing
        /// else is reset, so a second call switches every later operation to the new provider.
        /// </summary>
        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }
        #endregion

        #region IHotOperationDataProvider

        /// <summary>
        /// Every explicit member from here on is a one-line pass-through. Because they are
        /// explicit, these members are reachable only through an `IHotOperationDataProvider`
        /// reference. The same-named internal methods carry the behaviour.
        /// </summary>
        void IHotOperationDataProvider.AddDynamicTask(Guid solutionId, Activities.IDynamicTaskActivityExecutionResult executionResult)
        {
            this.AddDynamicTask(solutionId, executionResult);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.ReallocateTask(Guid solutionId, IEnumerable<TaskAllocation> tasksAllocation, IEnumerable<int> allocateTo, bool allocateAll)
        {
            return this.ReallocateTask(solutionId, tasksAllocation, allocateTo, allocateAll);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.ReallocateCases(Guid solutionId, IEnumerable<long> cases, IEnumerable<int> allocateTo)
        {
            return this.ReallocateCases(solutionId, cases, allocateTo);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.FetchTask(Guid solutionId, long activityInstanceId, int userId)
        {
            return this.FetchTask(solutionId, activityInstanceId, userId);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.ReturnTaskByUser(Guid solutionId, long activityInstanceId, int userId)
        {
            return this.ReturnTaskByUser(solutionId, activityInstanceId, userId);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.ReturnTaskByTeamLeader(Guid solutionId, long activityInstanceId, int teamLeaderUserId)
        {
            return this.ReturnTaskByTeamLeader(solutionId, activityInstanceId, teamLeaderUserId);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.ReassignTasksToRoles(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roles)
        {
            return this.ReassignTasksToRoles(solutionId, groupId, caseTasks, roles);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.ReassignTasksToUsers(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> users)
        {
            return this.ReassignTasksToUsers(solutionId, groupId, caseTasks, users);
        }

        /// <summary>
        /// The interface name `ResetTasksAssignments` maps to the abstract `ResetAssignments`. A
        /// search for the interface name alone will not find the implementation.
        /// </summary>
        IEnumerable<ActionResult> IHotOperationDataProvider.ResetTasksAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks)
        {
            return this.ResetAssignments(solutionId, groupId, caseTasks);
        }

        bool IHotOperationDataProvider.CanFetchTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId)
        {
            return this.CanFetchTask(solutionId, rootGroupId, activityInstanceId, userId);
        }

        /// <summary>
        /// The caller's out variable is handed straight to the abstract method. Whatever value the
        /// override assigns to `asTeamLeader` is the value the caller sees.
        /// </summary>
        bool IHotOperationDataProvider.CanReturnTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId, out bool asTeamLeader)
        {
            return this.CanReturnTask(solutionId, rootGroupId, activityInstanceId, userId, out asTeamLeader);
        }

        IEnumerable<ActionResult> IHotOperationDataProvider.UpdateCaseAllocation(Guid solutionId, int rootResourceGroup, long masterWorkflowInstanceId, IEnumerable<int> groupsToAllocate, bool overrideExceptions)
        {
            return UpdateCaseAllocation(solutionId, rootResourceGroup, masterWorkflowInstanceId, groupsToAllocate, overrideExceptions);
        }

        ResourceGroupMetadata IHotOperationDataProvider.GetResourceGroupMetadata(Guid solutionId, int groupId, DateTime startDate, DateTime endDate)
        {
            return this.GetResourceGroupMetadata(solutionId, groupId, startDate, endDate);
        }

        void IHotOperationDataProvider.UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles)
        {
            this.UpdateDynamicTaskRoles(dynamicTaskId, roles);
        }

        /// <summary>
        /// Forwards to the internal abstract property, so the interface exposes the subclass's
        /// policy without the property being public on the class.
        /// </summary>
        IRetryErrorDetectionPolicy IHotOperationDataProvider.ErrorDetection
        {
            get
            {
                return this.ErrorDetection;
            }
        }

        IEnumerable<int> IHotOperationDataProvider.GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
        {
            return this.GetAsigneesOfDynamicTask(solutionId, groupId, masterWorkflowSpaceId, activityInstanceId);
        }

        IEnumerable<int> IHotOperationDataProvider.GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId)
        {
            return this.GetGroupsDynamicTaskAllocatedTo(solutionId, groupId, masterWorkflowSpaceId, activityInstanceId);
        }

        bool IHotOperationDataProvider.CanUpdateCases(Guid solutionId, int rootGroupId, IEnumerable<long> cases, int userId, string role)
        {
            return this.CanUpdateCases(solutionId, rootGroupId, cases, userId, role);
        }

        /// <summary>
        /// These abstract members define the full contract an implementation must supply. There is
        /// one for each interface operation, with identical parameters.
        /// </summary>
        abstract internal void AddDynamicTask(Guid solutionId, Activities.IDynamicTaskActivityExecutionResult executionResult);

        abstract internal IEnumerable<ActionResult> ReallocateTask(Guid solutionId, IEnumerable<TaskAllocation> tasksAllocation, IEnumerable<int> allocateTo, bool allocateAll);

        abstract internal IEnumerable<ActionResult> ReallocateCases(Guid solutionId, IEnumerable<long> cases, IEnumerable<int> allocateTo);

        abstract internal IEnumerable<ActionResult> FetchTask(Guid solutionId, long activityInstanceId, int userId);

        abstract internal IEnumerable<ActionResult> ReturnTaskByUser(Guid solutionId, long activityInstanceId, int userId);

        abstract internal IEnumerable<ActionResult> ReturnTaskByTeamLeader(Guid solutionId, long activityInstanceId, int teamLeaderUserId);

        abstract internal IEnumerable<ActionResult> ReassignTasksToRoles(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> roles);

        abstract internal IEnumerable<ActionResult> ReassignTasksToUsers(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, IEnumerable<int> users);

        abstract internal IEnumerable<ActionResult> ResetAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks);

        /// <summary>
        /// C# requires every override to assign `asTeamLeader` before returning, even when it
        /// returns false.
        /// </summary>
        abstract internal bool CanReturnTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId, out bool asTeamLeader);

        abstract internal bool CanFetchTask(Guid solutionId, int rootGroupId, long activityInstanceId, int userId);

        abstract internal IEnumerable<ActionResult> UpdateCaseAllocation(Guid solutionId, int rootResourceGroup, long masterWorkflowInstanceId, IEnumerable<int> groupsToAllocate, bool overrideExceptions);

        abstract internal ResourceGroupMetadata GetResourceGroupMetadata(Guid solutionId, int groupId, DateTime startDate, DateTime endDate);

        abstract internal void UpdateDynamicTaskRoles(Guid dynamicTaskId, IEnumerable<string> roles);

        abstract internal IEnumerable<int> GetAsigneesOfDynamicTask(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId);

        abstract internal IEnumerable<int> GetGroupsDynamicTaskAllocatedTo(Guid solutionId, int groupId, Guid masterWorkflowSpaceId, long activityInstanceId);

        /// <summary>
        /// `role` is passed through as given, including null. Any handling of a missing role is up
        /// to the override.
        /// </summary>
        abstract internal bool CanUpdateCases(Guid solutionId, int rootGroupId, IEnumerable<long> cases, int userId, string role);
        #endregion IHotOperationDataProvider
    }
}
