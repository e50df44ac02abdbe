/*
 * Exposes, for a dynamic task activity instance, the groups it is allocated to and the users
 * assigned to it. Each property is resolved on its first read. It takes the owner instance's
 * engine and looks up the owner's hot operation solution. If one is found, it asks the internal
 * runtime service, passing the solution id, the root resource group id, the master workflow's
 * space id and the instance id, and keeps the resulting list in a field. When no solution is
 * found, the field stays null, so the property returns null and tries again on the next read.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Activities
{
  public sealed class DynamicTaskActivityView : EntityBoundActivityView
  {
    private static object lockAllocatedTo = new object();
    private static object lockAssignedTo = new object();
    private IEnumerable<GroupView> allocatedTo;
    private IEnumerable<UserView> assignedTo;

    public DynamicTaskActivityView(DynamicTaskActivity activity)
      : base(activity)
    {
    }

    public IEnumerable<GroupView> AllocatedTo
    {
      get
      {
        if (allocatedTo == null)
        {
          ActivityInstance owner = Owner;
          WorkflowInstance workflowInstance = owner.WorkflowInstance;
          IServiceProvider engine = workflowInstance.Engine;
          _ = (IWorkflowDefinitionService)engine.GetService(typeof(IWorkflowDefinitionService));
          HotOperationSolution solution;
          if (owner.TryGetHotOperationSolution(out solution))
          {
            IHotOperationRuntimeInternal runtime = (IHotOperationRuntimeInternal)engine.GetService(typeof(IHotOperationRuntimeInternal));
            // The runtime result is copied into a List, so later reads reuse the cached items
            // instead of querying the runtime again.
            allocatedTo = new List<GroupView>(runtime.GetGroupsDynamicTaskAllocatedTo(solution.Id, solution.RootResourceGroup.Id, workflowInstance.MasterWorkflowInstance.Workflow.Space.Id, owner.Id));
          }
        }
        return allocatedTo;
      }
    }

    public IEnumerable<UserView> AssignedTo
    {
      get
      {
        if (assignedTo == null)
        {
          ActivityInstance owner = Owner;
          WorkflowInstance workflowInstance = owner.WorkflowInstance;
          IServiceProvider engine = workflowInstance.Engine;
          _ = (IWorkflowDefinitionService)engine.GetService(typeof(IWorkflowDefinitionService));
          HotOperationSolution solution;
          if (owner.TryGetHotOperationSolution(out solution))
          {
            IHotOperationRuntimeInternal runtime = (IHotOperationRuntimeInternal)engine.GetService(typeof(IHotOperationRuntimeInternal));
            assignedTo = new List<UserView>(runtime.GetAsigneesOfDynamicTask(solution.Id, solution.RootResourceGroup.Id, workflowInstance.MasterWorkflowInstance.Workflow.Space.Id, owner.Id));
          }
        }
        return assignedTo;
      }
    }
  }
}
