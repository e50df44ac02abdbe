using System;
using System.Collections.Generic;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Activities.Operations;

namespace SelleZo.Sequence.HotOperations.Activities.Operations
{
  /// <summary>
  /// OperationContext for the fetch activity action.
  /// </summary>
  public sealed class FetchDynamicTaskActivityOperationContext : ActivityOperationContext
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FetchDynamicTaskActivityOperationContext"/> class.
    /// </summary>
    /// <param name="handler">The handler of the operation. Can not be <code>null</code>.</param>
    /// <param name="activityInstance">The view of the activity instance to fetch. Can not be <code>null</code>.</param>
    public FetchDynamicTaskActivityOperationContext(IOperationHandler handler, ActivityInstance activityInstance) 
      : base(handler, activityInstance)
    {
      // Throws from the constructor if the activity instance has no solution, so every context
      // carries a valid solution id.
      this.Solution = activityInstance.GetHotOperationSolution();
      this.SolutionId = this.Solution.Id;
      this.LogActivityAction = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FetchDynamicTaskActivityOperationContext"/> class.
    /// </summary>
    /// <param name="handler">The handler of the operation. Can not be <code>null</code>.</param>
    /// <param name="activityInstance">The view of the activity instance to fetch. Can not be <code>null</code>.</param>
    /// <param name="logActivityAction">Whether the fetch action is logged.</param>
    public FetchDynamicTaskActivityOperationContext(IOperationHandler handler, ActivityInstance activityInstance, bool logActivityAction = true) 
      : base(handler, activityInstance)
    {
      this.Solution = activityInstance.GetHotOperationSolution();
      this.SolutionId = this.Solution.Id;
      this.LogActivityAction = logActivityAction;
    }

    internal IServiceProviderEx Provider
    {
      get { return this.ActivityInstance.WorkflowInstance.Engine; }
    }

    internal IWorkflowEngine Engine
    {
      get { return this.ActivityInstance.WorkflowInstance.Engine; }
    }

    internal Guid SolutionId { get; private set; }
    internal HotOperationSolution Solution { get; private set; }

    internal bool LogActivityAction { get; private set; }
  }

  /// <summary>
  /// The handler to use to perform the fetch an activity task instance of a dynamic task.
  /// </summary>
  internal sealed class FetchDynamicTaskActivityOperationHandler : ActivityOperationHandler<FetchDynamicTaskActivityOperationContext>
  {
    /// <summary>
    /// Adds the solution-level fetch check on top of the inner handler's policies; access is
    /// refused with an access exception.
    /// </summary>
    private sealed class FetchTaskOperationPolicy : IOperationPolicy
    {
      bool IOperationPolicy.CheckAccess(OperationContext operationContext, ref Exception exception)
      {
        FetchDynamicTaskActivityOperationContext context = (FetchDynamicTaskActivityOperationContext)operationContext;

        AuthenticatedUser currentUser = context.Provider.GetService<IWorkflowEngine>().GetCurrentUserWithCheck();

        // The check uses the authenticated user id, while the fetch itself is recorded against the
        // current user info id.
        if (!context.Provider.GetService<IHotOperationRuntimeInternal>().GetDataProvider().CanFetchTask(context.SolutionId, context.Solution.RootResourceGroup.Id, context.ActivityInstance.Id, currentUser.UserId))
        {
          exception = new OperationAccessException("Can not Fetch Task.");
          return false;
        }

        return true;
      }
    }

    internal static FetchDynamicTaskActivityOperationHandler Instance
    {
      get
      {
        return instance;
      }
    }

    public override System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> Policies
    {
      get
      {
        return policies;
      }
    }


    private static readonly FetchDynamicTaskActivityOperationHandler instance = new FetchDynamicTaskActivityOperationHandler();

    IOperationHandler innerHandler;
    System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> policies;

    private FetchDynamicTaskActivityOperationHandler() 
    {
      this.innerHandler = TaskActivityOperationHandlerFactory.CreateFetchTaskOperationHandler<FetchDynamicTaskActivityOperationContext>();

      // Inner policies run first, then the solution check, so the generic fetch rules still apply
      // unchanged.
      List<IOperationPolicy> policies = new List<IOperationPolicy>();
      policies.AddRange(this.innerHandler.Policies);
      policies.Add(new FetchTaskOperationPolicy());

      this.policies = policies.AsReadOnly();
    }

    protected override void ExecuteActivity(FetchDynamicTaskActivityOperationContext operationContext)
    {
      ActivityInstance activityInstance = operationContext.ActivityInstance;

      AuthenticatedUser currentUser = activityInstance.WorkflowInstance.Engine.GetCurrentUserWithCheck();

      // The solution's fetch is recorded before the generic fetch runs; if the generic fetch
      // throws, the solution record is not rolled back here.
      activityInstance.WorkflowInstance.Engine.GetService<IHotOperationRuntimeInternal>()
        .FetchActivityInstance(operationContext.SolutionId, activityInstance.Id, currentUser.CurrentUserInfo.UserId);

      if (operationContext.LogActivityAction)
      {
        DateTime occurredOn = operationContext.Engine.GetEngineTime();
        int performedOn = operationContext.Engine.GetCurrentUser().OriginalUserId;

        // When the original user differs from the current user, the action is logged as done on
        // behalf of another user with both ids.
        if (currentUser.UserId.Equals(performedOn))
        {
          activityInstance.LogAction("WasFetchedBy", currentUser.UserId, performedOn, occurredOn, activityInstance.ActivityId, currentUser.UserId);
        }
        else
        {
          activityInstance.LogAction("WasFetchedByOnBehalf", currentUser.UserId, performedOn, occurredOn, activityInstance.ActivityId, performedOn ,currentUser.UserId);
        }
      }

      //Fetch the activity as usual
      innerHandler.Invoke(operationContext);
    }
  }
}
