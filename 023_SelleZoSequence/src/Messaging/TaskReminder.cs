using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Messaging
{
	/// <summary>Defines the task reminder behavior.</summary>
	[Serializable]
	public sealed class TaskReminder : WorkflowElement
	{
		/// <summary>
		///   <para>Gets or sets whether the due date is calculated with the recipient working hours.</para>
		///   <para>If set to <see langword="true" />, the due date is calculated based on the recipient associated working hours.</para>
		/// </summary>
		public bool UseWorkingHours
		{
			// Defaults to false when unset.
			get { return Get<bool>("UseWorkingHours"); }
			set { Set("UseWorkingHours", value); }
		}

		/// <summary>Gets or sets the type of the task reminder.</summary>
		public TaskReminderMode Mode
		{
			// Defaults to the first TaskReminderMode value when unset.
			get { return Get<TaskReminderMode>("Mode", default(TaskReminderMode)); }
			set { Set("Mode", value); }
		}

		/// <summary>Gets or sets the reminder definition value.</summary>
		public SqExpression CalculationValue
		{
			get { return Get<SqExpression>("CalculationValue"); }
			set { Set("CalculationValue", value); }
		}

		/// <summary>Gets or sets the calendar unit for the reminder calculation value.</summary>
		public TimeUnit CalculationTimeUnit
		{
			get { return Get<TimeUnit>("CalculationTimeUnit"); }
			set { Set("CalculationTimeUnit", value); }
		}

		/// <summary>Gets or sets the task reminder calculation options.</summary>
		public TaskReminderCalculationOptions CalculationOptions
		{
			// Defaults to DueDate (0) when unset.
			get { return Get<TaskReminderCalculationOptions>("CalculationOptions", TaskReminderCalculationOptions.DueDate); }
			set { Set("CalculationOptions", value); }
		}
	}
}
