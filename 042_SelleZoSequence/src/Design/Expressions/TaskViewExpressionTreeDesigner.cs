/*
 * Fills the tree for a task activity found through the parse scope, but only when the activity's
 * view is a TaskActivityView. It then normalizes the TaskView Data property, adds a "(metadata)"
 * node holding the TaskView members and appends the data model query nodes. The members Data and
 * MessageInstanceId are left out of the listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Parsing;
using SelleZo.Sequence.Forms.Activities;
using SelleZo.Sequence.Forms.Web.UI;

namespace SelleZo.Sequence.Design.Expressions
{
	/// <summary>
	/// Represents an expression tree designer used to display a task view.
	/// </summary>
	public class TaskViewExpressionTreeDesigner : ObjectExpressionTreeDesigner
	{
		public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			// A missing activity, or a view of any other type, yields null, and then nothing is
			// added.
			TaskActivityView view = (tree.ParseContext.Scope.Find(expression, typeof(Sequence.Activity)) as Sequence.Activity)?.GetView() as TaskActivityView;
			if (view != null)
			{
				NormalizeProperty(typeof(TaskView), "Data", expression, tree);

				IExpressionTreeNode metadata = tree.Factory.CreateTypeNode(typeof(TaskView));
				metadata.Text = "(metadata)";
				// The metadata node carries an empty expression. Its members are built from the
				// parentExpression passed to PopulateObject.
				metadata.Expression = "";
				// Members are filled only when AddChildNode reports that the node was added.
				if (parent.AddChildNode(metadata))
				{
					PopulateObject(typeof(TaskView), metadata, tree, expression, info, parentExpression);
				}

				DataModelViewExpressionTreeDesigner model = new DataModelViewExpressionTreeDesigner();
				model.Populate(parent, tree, expression, info, parentExpression);
			}
		}

		protected override IEnumerable<MemberInfo> EnumerateMembers(Type type) => base.EnumerateMembers(type).Where(m => m.Name != "Data" && m.Name != "MessageInstanceId");
	}
}
