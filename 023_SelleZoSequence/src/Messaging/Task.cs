using System;
using System.Collections.Generic;
using SelleZo.Sequence.Compatibility.ServiceModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Reporting;
using SelleZo.Sequence.Resources;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Messaging {
	[Serializable]
	public sealed class Task : SelleZo.Sequence.Messaging.Message {
		#region Properties

		[ExpressionValidation(IsRequired = true)]
		public SqExpression DueDate {
			get { return Get<SqExpression>("DueDate"); }
			set { Set("DueDate", value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Task"/> use working time for calculation of due date.
		/// </summary>
		/// <value><c>true</c> if [use working time]; otherwise, <c>false</c>.</value>
		public bool UseWorkingTime {
			get { return Get<bool>("UseWorkingTime"); }
			set { Set("UseWorkingTime", value); }
		}

		/// <summary>
		/// Gets or sets the deadline time unit selected for this task.
		/// </summary>
		/// <value>The deadline time unit.</value>
		public TimeUnit DueDateTimeUnit {
			get { return Get<TimeUnit>("DueDateTimeUnit"); }
			set { Set("DueDateTimeUnit", value); }
		}

		public TaskDueDateCalculationOptions DueDateCalculationOptions {
			// Defaults to FromTaskInstanceCreationDate (0) when no value has been stored.
			get { return Get<TaskDueDateCalculationOptions>("DueDateCalculationOptions", TaskDueDateCalculationOptions.FromTaskInstanceCreationDate); }
			set { Set("DueDateCalculationOptions", value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [has reminder].
		/// </summary>
		/// <value><c>true</c> if [has reminder]; otherwise, <c>false</c>.</value>
		[Obsolete]
		public bool HasReminder {
			get { return Get<bool>("HasReminder"); }
			set { Set("HasReminder", value); }
		}

		/// <summary>
		/// Gets or sets the time before due date.
		/// </summary>
		/// <value>The remind before.</value>
		[Obsolete]
		public int RemindBefore {
			get { return Get<int>("RemindBefore"); }
			set { Set("RemindBefore", value); }
		}

		/// <summary>
		/// Gets or sets the delete behavior of the data related to this task.
		/// </summary>
		public TaskDataDeleteBehavior DataDeleteBehavior {
			get { return Get<TaskDataDeleteBehavior>("DataDeleteBehavior"); }
			set { Set("DataDeleteBehavior", value); }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the reminder is enabled or not.
        /// </summary>
		public bool EnabledReminder {
			get { return Get<bool>("EnabledReminder"); }
			set { Set("EnabledReminder", value); }
		}

        /// <summary>
        /// Gets or sets the data for defining task reminder.
        /// </summary>
		public TaskReminder Reminder {
			get { return Get<TaskReminder>("Reminder"); }
			set { Set("Reminder", value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Called when [calculate recipients].
		/// </summary>
		/// <param name="provider">The provider.</param>
		/// <param name="behaviorTypeId">The behavior type id.</param>
		/// <returns></returns>
		public override IEnumerable<RecipientCreationResult> OnCalculateRecipients(IServiceProviderEx provider, Guid behaviorTypeId) {
			IEnumerable<RecipientCreationResult> returnValue = null;
			// A task behavior takes precedence; otherwise the type must be a message behavior, or
			// the guard throws.
			MessageBehaviorType type = MessageBehaviorType.GetMessageBehaviorType(provider, behaviorTypeId);
			var taskBehavior = Activator.CreateInstance(Type.GetType(type.Type)) as ITaskBehavior;

			if (taskBehavior == null) {
				var messageBehavior = Activator.CreateInstance(Type.GetType(type.Type)) as IMessageBehavior;

				Guard.ArgumentNotNull("messageBehavior", messageBehavior);
				returnValue = messageBehavior.OnCalculateRecipients(provider, this);
			}
			else {
				returnValue = taskBehavior.OnCalculateRecipients(provider, this);
			}
			return returnValue;
		}

		/// <summary>
		/// Called when [before recipients added].
		/// </summary>
		/// <param name="provider">The provider.</param>
		/// <param name="recipients">The recipients.</param>
		/// <param name="behaviorTypeId">The behavior type id.</param>
		/// <param name="exceptRecipientId">The except recipient id.</param>
		/// <returns></returns>
		protected override IEnumerable<RecipientCreationResult> OnBeforeRecipientsAdded(IServiceProviderEx provider, IEnumerable<RecipientCreationResult> recipients, Guid behaviorTypeId, int? exceptRecipientId) {
			MessageBehaviorType type = MessageBehaviorType.GetMessageBehaviorType(provider, behaviorTypeId);
			var taskBehavior = Activator.CreateInstance(Type.GetType(type.Type)) as ITaskBehavior;

			if (taskBehavior == null) {
				var messageBehavior = Activator.CreateInstance(Type.GetType(type.Type)) as IMessageBehavior;

				Guard.ArgumentNotNull("messageBehavior", messageBehavior);
				recipients = messageBehavior.OnBeforeRecipientsAdded(provider, recipients);
			}
			else {
				// Any exceptRecipientId that is neither null nor 0 becomes true; the id value
				// itself is not passed on.
				recipients = taskBehavior.OnBeforeRecipientsAdded(provider, recipients, behaviorTypeId, exceptRecipientId != null && exceptRecipientId != 0 ? true : false);
			}
			return recipients;
		}

		#endregion

	}

}
