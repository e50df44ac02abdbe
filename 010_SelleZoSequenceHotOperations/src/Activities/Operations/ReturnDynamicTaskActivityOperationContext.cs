using System;
using System.Collections.Generic;

using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.Activities.Operations;

namespace SelleZo.Sequence.HotOperations.Activities.Operations
{
  /// <summary>
  /// OperationContext for the return an activity instance action.
  /// </summary>
  public sealed class ReturnDynamicTaskActivityOperationContext : ActivityOperationContext, IGroupOperation    
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReturnDynamicTaskActivityOperationContext"/> class.
    /// </summary>
    /// <param name="handler">The handler of the operation. Can not be <code>null</code>.</param>
    /// <param name="activityInstance">The view of the activity instance to return. Can not be <code>null</code>.</param>
    internal ReturnDynamicTaskActivityOperationContext(IOperationHandler handler, ActivityInstance activityInstance) 
      : base(handler, activityInstance)
    {
      this.Solution = activityInstance.GetHotOperationSolution();
      this.SolutionId = this.Solution.Id;
      this.LogActivityAction = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReturnDynamicTaskActivityOperationContext"/> class.
    /// </summary>
    /// <param name="handler">The handler of the operation. Can not be <code>null</code>.</param>
    /// <param name="activityInstance">The view of the activity instance to return. Can not be <code>null</code>.</param>
    /// <param name="logActivityAction">Whether the return action is logged.</param>
    internal ReturnDynamicTaskActivityOperationContext(IOperationHandler handler, ActivityInstance activityInstance, bool logActivityAction = true) 
      : base(handler, activityInstance)
    {
      this.Solution = activityInstance.GetHotOperationSolution();
      this.SolutionId = this.Solution.Id;
      this.LogActivityAction = logActivityAction;
    }

    internal Guid SolutionId { get; private set; }
    internal HotOperationSolution Solution { get; private set; }

    /// <summary>
    /// Set by the return policy from the access check result and read when the return is executed.
    /// </summary>
    public int GroupId { get; set; }

    public bool AsTeamLeader { get; set; }

    /// <summary>
    /// Exposes the group for group-scoped operations; it is left at zero unless a caller sets it.
    /// </summary>
    int IGroupOperation.GroupId
    {
      get { return this.GroupId; }
    }

    internal IWorkflowEngine Engine
    {
      get { return this.ActivityInstance.WorkflowInstance.Engine; }
    }

    internal bool LogActivityAction { get; private set; }
  }

  /// <summary>
  /// The handler to use to perform the return an activity task instance of a dynamic task.
  /// </summary>
  internal sealed class ReturnDynamicTaskActivityOperationHandler : ActivityOperationHandler<ReturnDynamicTaskActivityOperationContext>
  {
    /// <summary>
    /// Unlike the fetch policy, a refusal here returns false without setting an exception.
    /// </summary>
    private sealed class ReturnActivityOperationPolicy : IOperationPolicy
    {
      bool IOperationPolicy.CheckAccess(OperationContext operationContext, ref Exception exception)
      {
        ReturnDynamicTaskActivityOperationContext context = (ReturnDynamicTaskActivityOperationContext)operationContext;

        IWorkflowEngine engine = context.Engine.GetService<IWorkflowEngine>();
        AuthenticatedUser currentUser = engine.GetCurrentUserWithCheck();

        var dataProvider = engine.GetService<IHotOperationRuntimeInternal>().GetDataProvider();

        bool asTeamLeader = false;
        bool canReturn = dataProvider.CanReturnTask(context.SolutionId, context.Solution.RootResourceGroup.Id, context.ActivityInstance.Id, currentUser.UserId, out asTeamLeader);

        // The team leader flag is written into the context during the access check, so the check
        // must run before execution for the flag to reach the runtime.
        context.AsTeamLeader = asTeamLeader;

        return canReturn;
      }
    }

    /// <summary>
    /// Gets the instance of ReturnActivity.
    /// </summary>
    internal static ReturnDynamicTaskActivityOperationHandler Instance
    {
      get
      {
        return instance;
      }
    }

    /// <summary>
    /// Gets the <see cref="OperationPolicy"/> to check.
    /// </summary>
    /// <value>The <see cref="OperationPolicy"/> to check.</value>
    public override System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> Policies
    {
      get
      {
        return policies;
      }
    }

    private static readonly ReturnDynamicTaskActivityOperationHandler instance = new ReturnDynamicTaskActivityOperationHandler();

    IOperationHandler innerHandler;
    System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> policies;

    private ReturnDynamicTaskActivityOperationHandler()
    {
      this.innerHandler = TaskActivityOperationHandlerFactory.CreateReturnTaskOperationHandler<ReturnDynamicTaskActivityOperationContext>();

      List<IOperationPolicy> policies = new List<IOperationPolicy>();
      policies.AddRange(this.innerHandler.Policies);
      policies.Add(new ReturnActivityOperationPolicy());

      this.policies = policies.AsReadOnly();
    }

    protected override void ExecuteActivity(ReturnDynamicTaskActivityOperationContext operationContext)
    {
      ActivityInstance activityInstance = operationContext.ActivityInstance;

      AuthenticatedUser currentUser = activityInstance.WorkflowInstance.Engine.GetCurrentUserWithCheck();

      // Passes the team leader flag so the runtime can tell a return by the holder from a return
      // by a team leader.
      activityInstance.WorkflowInstance.Engine.GetService<IHotOperationRuntimeInternal>()
        .ReturnActivityInstance(operationContext.SolutionId, activityInstance.Id, currentUser.CurrentUserInfo.UserId, operationContext.AsTeamLeader);

      if (operationContext.LogActivityAction)
      {
        DateTime occurredOn = operationContext.Engine.GetEngineTime();
        int performedOn = operationContext.Engine.GetCurrentUser().OriginalUserId;

        // Logs a plain return when the acting user is the original user, otherwise an on-behalf
        // return with both ids.
        if (currentUser.UserId.Equals(performedOn))
        {
          activityInstance.LogAction("WasReturnedBy", currentUser.UserId, performedOn, occurredOn, activityInstance.ActivityId, currentUser.UserId);
        }
        else
        {
          activityInstance.LogAction("WasReturnedByOnBehalf", currentUser.UserId, performedOn, occurredOn, activityInstance.ActivityId, performedOn, currentUser.UserId);
        }
      }

      //Return the activity as usual
      innerHandler.Invoke(operationContext);
    }
  }
}
