using System;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Represents base operational activity.
	/// </summary>
	[Serializable]
	[DebuggingTypeDescriptionProvider(Cm.OperationalActivityDebuggingTypeDescriptionProvider)]
	public abstract class OperationalActivity : DataBoundActivity, ICompensationTargetActivity, IGotoTargetActivity, ISecurableItem
	{
		public OperationalActivity()
		{

		}

		/// <summary>
		/// Indicates how workflow variables will be refreshed after the execution of the activity.
		/// </summary>
		[RsCategory("CmActivityBehaviorCategory")]
		[RsDisplayNameAttribute("CmOperationalActivityWorkflowVariablesRefreshMode")]
		public WorkflowVariableRefreshMode WorkflowVariablesRefreshMode
		{
			// Falls back to LocalSync when no value has been stored for this activity.
			get { return Get("WorkflowVariablesRefreshMode", WorkflowVariableRefreshMode.LocalSync); }
			set { Set("WorkflowVariablesRefreshMode", value); }
		}

		/// <summary>
		/// Raised for an instance of this activity just before it is rolled back.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler<ActivityInstanceEventArgs> InstanceRollingBack;

		protected override void RollbackInstance(ActivityInstance activityInstance)
		{
			EventHandler<ActivityInstanceEventArgs> handler = InstanceRollingBack;
			if (handler != null)
			{
				handler(this, new ActivityInstanceEventArgs(activityInstance));
			}

			base.RollbackInstance(activityInstance);
		}

		/// <summary>
		/// A run whose input is an operation (a form submit, a task fetch...) runs the operation's
		/// handler on this instance, after its policies allow it; any other run completes the
		/// instance as the base does.
		/// </summary>
		protected internal override void Execute(ActivityExecutionContext ctx)
		{
			IActivityOperationContext operation = ctx.InputData as IActivityOperationContext;
			if (operation != null && operation.Handler != null)
			{
				Exception exception = null;
				if (!operation.Handler.CanExecuteActivity(ctx, ref exception))
				{
					throw exception ?? new UnauthorizedAccessException();
				}

				operation.Handler.ExecuteActivity(ctx);
				return;
			}

			base.Execute(ctx);
		}

		/// <summary>
		/// The base version returns default(T), which is null for reference types, so callers must
		/// handle a missing executor unless a derived class overrides this.
		/// </summary>
		protected internal virtual T GetExecutor<T>(object instance)
		{
			return default(T);
		}

		/// <summary>
		/// The base instance is created first because the message instances are attached to it.
		/// </summary>
		protected internal override ActivityInstance CreateInstance(ActivityExecutionContext ctx)
		{
			ActivityInstance activityInstance = base.CreateInstance(ctx);

			CreateMessageInstances(activityInstance);

			return activityInstance;
		}

		protected virtual void CreateMessageInstances(ActivityInstance activityInstance)
		{
			// This class does not itself implement IMessageActivity; only a derived class that
			// does will get messages.
			IMessageActivity messageTarget = this as IMessageActivity;

			if (messageTarget == null)
			{
				return;
			}

			Message message = messageTarget.Message;

			// No message instances are created when there is no message, when it is disabled, or
			// when it is a popup.
			if (message == null
				|| !message.Enabled
				|| message.Popup)
			{
				return;
			}

			// The trace call is guarded so the diagnostic work is skipped when information tracing
			// is off.
			if (DiagnosticUtility.Runtime.ShouldTraceInformation)
			{
				DiagnosticUtility.Runtime.MessageInstanceCreating(activityInstance);
			}

			message.CreateMessageInstances(activityInstance);
		}
	}
}
