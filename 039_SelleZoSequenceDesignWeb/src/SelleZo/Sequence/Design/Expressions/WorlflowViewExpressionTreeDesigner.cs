/*
 * Builds the workflow view tree: a "(metadata)" node holding the WorkflowView members, followed by
 * one node per activity in name order. The metadata node has an empty expression, while each
 * member node is built against the parent expression. Nothing is added when the scope holds no
 * workflow.
 */
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.Design.Expressions
{
	public class WorlflowViewExpressionTreeDesigner : ObjectExpressionTreeDesigner
	{
		public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			Workflow wf = tree.ParseContext.Scope.Find(expression, typeof(Workflow)) as Workflow;
			if (wf != null)
			{
				IExpressionTreeNode defaultNamespace = tree.Factory.CreateWorkflowPropertyNode(wf, typeof(void));
				defaultNamespace.Text = "(metadata)";
				defaultNamespace.Expression = "";

				if (parent.AddChildNode(defaultNamespace))
				{
					var members = EnumerateMembers(typeof(WorkflowView));
					foreach (MemberInfo mi in members)
					{
						IExpressionTreeNode propertyNode = tree.Factory.CreateMemberNode(mi.DeclaringType, mi.Name, SelleZo.Sequence.Utility.TypeUtil.GetPropertyOrFieldType(mi), parentExpression);
						// Extensions is listed only when the workflow has extensions, so it does
						// not show up empty.
						if (mi.Name == "Extensions")
						{
							if (WorkflowElementExtensionExpressionTreeDesigner.HasExtensions(wf))
								defaultNamespace.AddChildNode(propertyNode);
						}
						else
						{
							defaultNamespace.AddChildNode(propertyNode);
						}
					}
				}

				foreach (var activity in from a in wf.Activities orderby a.Name select a)
				{
					// Under the root expression "wf" an activity is written in braces, as
					// {Approve}. Under any other expression X it becomes X.Activity("Approve"),
					// with quotes in the name doubled.
					var xp = parentExpression == "wf" ? "{" + activity.Name + "}" : parentExpression + ".Activity(\"" + FixActivityName(activity.Name) + "\")";
					var propertyNode = tree.Factory.CreateActivityNode(activity);
					propertyNode.Text = activity.Name;
					propertyNode.Expression = xp;
					parent.AddChildNode(propertyNode);
				}
			}
		}

		private string FixActivityName(string activityName)
		{
			return activityName.Replace("\"", "\"\"");
		}
	}
}
