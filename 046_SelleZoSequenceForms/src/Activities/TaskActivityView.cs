/*
 * Exposes a task activity instance to expressions and designers. Tasks lists each task message of
 * the activity as a TaskView. The data context is built from the activity's form data model at
 * activity level, not per task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Forms.Activities
{
	[Designer("SelleZo.Sequence.Design.Expressions.TaskActivityExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
		"SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public sealed class TaskActivityView : EntityBoundActivityView
	{
		public TaskActivityView(TaskActivity activity) : base(activity)
		{ }

		[WellKnownType(typeof(TaskView))]
		public IEnumerable<TaskView> Tasks
		{
			get
			{
				// The query is deferred, so each enumeration creates new TaskView objects over the
				// current message instances.
				return Owner.MessagesInstances.OfType<TaskInstance>().Select(m => new TaskView(m));
			}
		}

		protected override DataContext CreateDataContext()
		{
			return new FormActivityDataContextManager(((Core.IFormDefinition)Owner.Activity).DataModel, Owner).GetDataContext();
		}
	}
}
