/*
 * Carries and runs the form submit operation for an activity instance of a dynamic task. The
 * context holds an optional data context manager and an optional array of changed data contexts.
 * The singleton handler registers two policies: the Resubmit activity permission, and a check that
 * the current user is the one who fetched the instance. Execution submits the changes through the
 * manager, completes the instance if a close was forced and it is still pending, and then marks it
 * modified.
 */
using System;
using System.Collections.Generic;

using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.HotOperations.Activities.Operations
{
  /// <summary>
  /// OperationContext for the submit form action.
  /// </summary>
  internal sealed class SubmitFormOperationContext : ActivityOperationContext
  {
    DynamicTaskActivityDataContextManager dataContextManager;
    DataContext[] changes;

    /// <summary>
    /// Leaves both the manager and the changes null, so execution skips the data submission
    /// entirely.
    /// </summary>
    internal SubmitFormOperationContext(ActivityInstance activityInstance)
      : base(SubmitFormOperationHandler.Instance, activityInstance)
    {
    }

    /// <summary>
    /// Chains to the full constructor with both force flags set to false.
    /// </summary>
    internal SubmitFormOperationContext(ActivityInstance activityInstance, DynamicTaskActivityDataContextManager dataContextManager, DataContext[] changes)
      : this(activityInstance, dataContextManager, changes, false, false)
    {
    }

    internal SubmitFormOperationContext(ActivityInstance activityInstace, DynamicTaskActivityDataContextManager dataContextManager, DataContext[] changes, bool forceCloseActivity, bool forceRedirect)
      : base(SubmitFormOperationHandler.Instance, activityInstace, forceCloseActivity, forceRedirect)
    {
      this.dataContextManager = dataContextManager;
      this.changes = changes;
    }

    internal DynamicTaskActivityDataContextManager DataContextManager
    {
      get { return this.dataContextManager; }
    }

    internal DataContext[] Changes
    {
      get { return this.changes; }
    }
  }

  internal sealed class SubmitFormOperationHandler : ActivityOperationHandler<SubmitFormOperationContext>
  {
    private sealed class TaskFetchByCurrentUserPolicy : OperationPolicy<SubmitFormOperationContext>
    {
      protected override bool CheckAccess(SubmitFormOperationContext operationContext, ref Exception exception)
      {
        AuthenticatedUser currentUser = operationContext.ActivityInstance.WorkflowInstance.Engine.GetCurrentUserWithCheck();

        // An instance that nobody has fetched has a null FetchedById, which is read as 0, so the
        // check fails unless the current user id is also 0.
        return (operationContext.ActivityInstance.FetchedById ?? 0) == currentUser.UserId;
      }
    }

    internal static SubmitFormOperationHandler Instance
    {
      get
      {
        return instance;
      }
    }

    /// <summary>
    /// Built once. Its constructor fills the policy list that every submit context shares.
    /// </summary>
    private static readonly SubmitFormOperationHandler instance = new SubmitFormOperationHandler();

    System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> policies;

    private SubmitFormOperationHandler()
    {
      List<IOperationPolicy> policies = new List<IOperationPolicy>();
      policies.Add(new ActivityAuthorizationPolicy(ActivityPermissionAccess.Resubmit));
      policies.Add(new TaskFetchByCurrentUserPolicy());

      this.policies =
        policies.AsReadOnly();
    }

    public override System.Collections.ObjectModel.ReadOnlyCollection<IOperationPolicy> Policies
    {
      get { return this.policies; }
    }

    protected override void ExecuteActivity(SubmitFormOperationContext operationContext)
    {
      ActivityInstance activityInstance = operationContext.ActivityInstance;

      try
      {
        var dataContextManager = operationContext.DataContextManager;

        if (dataContextManager != null)
        {
          var changes = operationContext.Changes;

          // With no explicit contexts, the parameterless overload is called; otherwise only the
          // given contexts are passed on.
          if (changes == null)
          {
            dataContextManager.SubmitChangesInternal();
          }
          else
          {
            dataContextManager.SubmitChangesInternal(changes);
          }
        }

        if (operationContext.ForceCloseActivity)
        {
          // Only a Pending instance is moved to Completed. Forcing a close on an instance with any
          // other status leaves that status unchanged.
          if (activityInstance.Status == ActivityInstanceStatus.Pending)
          {
            activityInstance.SetStatus(ActivityInstanceStatus.Completed);
          }
        }
      }
      finally
      {
        // Runs in finally, so the instance is marked modified even when submission throws; the
        // exception still propagates afterwards.
        activityInstance.SetModified();
      }
    }
  }
}
