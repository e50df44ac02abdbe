/*
 * Exposes one task instance to expressions. Its read-only properties pass through to the task, and
 * UpdatedBy is wrapped lazily. Data returns an entity data model view cached in the activity
 * instance's Items under a per-task key, so TaskViews of the same task on the same activity
 * instance share one data context.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Forms.Activities
{
	[ExpressionDefaultMember("Data")]
	[Designer("SelleZo.Sequence.Design.Expressions.TaskViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
		"SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public sealed class TaskView : MessageView
	{
		private TaskInstance owner;

		internal TaskView(TaskInstance owner): base(owner)
		{
			this.owner = owner;
		}

		public long TaskInstanceId
		{
			get { return MessageInstanceId; }
		}

		public DateTime? DueDate
		{
			get { return owner.DueDate; }
		}

		public bool HasReminder
		{
			get { return owner.HasReminder; }
		}

		public DateTime? RemindDate
		{
			get { return owner.RemindDate; }
		}

		public bool IsCompleted
		{
			get { return owner.IsCompleted; }
		}

		public DateTime? CompletedAt
		{
			get { return owner.CompletedAt; }
		}

		public DateTime? UpdatedAt
		{
			get { return owner.UpdatedAt; }
		}

		UserView updatedBy;
		public UserView UpdatedBy
		{
			get
			{
				// The wrapper is built on first access and reused; while the task has no updating
				// user, the getter returns null and tries again next time.
				if (updatedBy == null && owner.UpdatedBy != null)
				{
					updatedBy = new UserView(owner.UpdatedBy);
				}
				return updatedBy;
			}
		}

		[SelleZo.Sequence.Activities.EntityBoundActivityViewExpressionNormalizer()]
		public EntityDataModelView Data
		{
			get
			{
				// Invariant culture keeps the key free of locale formatting; task id 42 gives
				// "DataContext42".
				string dataContextKey = "DataContext" + TaskInstanceId.ToString(CultureInfo.InvariantCulture);
				EntityDataModelView dataContext = owner.ActivityInstance.Items[dataContextKey] as EntityDataModelView;
				if (dataContext == null)
				{
					dataContext = new EntityDataModelView(CreateDataContext());
					owner.ActivityInstance.Items[dataContextKey] = dataContext;
				}

				return dataContext;
			}
		}

		private DataContext CreateDataContext()
		{
			// Built from the task instance, unlike TaskActivityView, whose context comes from the
			// activity instance.
			TaskActivityDataContextManager dataContextManager = new TaskActivityDataContextManager(((IFormDefinition)owner.ActivityInstance.Activity).DataModel, owner);
			return dataContextManager.GetDataContext();
		}
	}
}
