using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	[DataContract]
	public sealed class RecipientSet : WorkflowElement
	{
		#region Constructors

		public RecipientSet()
		{
		}

		#endregion



		#region Public Properties

		[Required]
		public RecipientCollection Recipients
		{
			get { return GetOrCreate<RecipientCollection>("Recipients"); }
		}

		/// <summary>
		/// Gets or sets the message condition. "Message condition" means that this recipient set will be only used to generate 
		/// recipients of the message (Task or Email) can if the condition is met.
		/// However classic tasks ("Standard behavior tasks") are NOT supporting this property and therefore this property IS NOT used for standard tasks recipients selection.
		/// "Standard behavior tasks" = when the task behavior is NOT selected
		/// </summary>
		[ExpressionValidation(ExpectedType = typeof(bool))]
		public Expressions.SqExpression Condition
		{
			get { return Get<Expressions.SqExpression>("Condition"); }
			set { Set("Condition", value); }
		}

		/// <summary>
		/// Gets or sets the behavior associated with this set of tasks
		/// </summary>
		public Guid MessageBehaviorType
		{
			get
			{
				return Get<Guid>("MessageBehaviorType");
			}
			set
			{
				//Save value
				Set("MessageBehaviorType", value);

				//Get source
				IServiceProvider services = Context.Provider;
				// The setter stores the value before resolving the behavior, so the new value is
				// kept even if the lookup or instantiation below throws.
				var behaviorInfo = SelleZo.Sequence.Messaging.MessageBehaviorType.GetMessageBehaviorType(services, value);
				ITaskBehavior taskBehavior = Activator.CreateInstance(Type.GetType(behaviorInfo.Type)) as ITaskBehavior;
				// The same type is instantiated twice; one class may implement both interfaces,
				// and the task behavior takes precedence.
				IMessageBehavior messageBehavior = Activator.CreateInstance(Type.GetType(behaviorInfo.Type)) as IMessageBehavior;

				//Check if the specified type is a task behavior
				if (taskBehavior != null && this.Parent != null && this.Parent is Task)
				{
					// A task behavior applies only when the parent is a Task; it then returns
					// early so the message behavior is not applied as well.
					taskBehavior.ApplyBehavior(((Task)this.Parent));
					return;
				}

				if (messageBehavior != null && this.Parent != null)
				{
					// This cast throws if the parent is not a Message.
					messageBehavior.ApplyBehavior(((Message)this.Parent));
				}
			}
		}
		#endregion
	}
}
