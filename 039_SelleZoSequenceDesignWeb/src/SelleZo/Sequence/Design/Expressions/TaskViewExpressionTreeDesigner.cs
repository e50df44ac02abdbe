/*
 * Builds the tree for a task view when the activity in scope has a task activity view; for other
 * views nothing is added. A "(metadata)" node with an empty expression lists the TaskView members.
 * The form data fields are then added straight under the parent by a form data designer.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.Design.Expressions
{
	public class TaskViewExpressionTreeDesigner : ObjectExpressionTreeDesigner
	{
		public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			Activity activity = tree.ParseContext.Scope.Find(expression, typeof(Activity)) as Activity;
			if (activity.GetView() is SelleZo.Sequence.Activities.TaskActivityView)
			{
				// The FormData property's normalizer attributes are applied to the expression
				// before any nodes are built.
				NormalizeProperty(typeof(TaskView), "FormData", expression, tree);
				IExpressionTreeNode defaultNamespace = tree.Factory.CreateTypeNode(typeof(TaskView));
				defaultNamespace.Text = "(metadata)";
				defaultNamespace.Expression = "";
				if (parent.AddChildNode(defaultNamespace))
					PopulateObject(typeof(TaskView), defaultNamespace, tree, expression, info, parentExpression);

				FormDataViewExpressionTreeDesigner formDesigner = new FormDataViewExpressionTreeDesigner();
				formDesigner.Populate(parent, tree, expression, info, parentExpression);
			}
		}

		/// <summary>
		/// FormData is left out of the metadata list because its fields appear through the form
		/// data designer instead.
		/// </summary>
		protected override IEnumerable<MemberInfo> EnumerateMembers(Type type)
		{
			return base.EnumerateMembers(type).Where(m => m.Name != "FormData");
		}
	}
}
