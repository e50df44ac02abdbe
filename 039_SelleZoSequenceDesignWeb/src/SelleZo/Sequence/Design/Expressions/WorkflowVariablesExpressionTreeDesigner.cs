/*
 * Lists a workflow's variables under the parent node as data-field nodes sorted by variable name,
 * so their order does not depend on the order in the workflow. Nothing is added when the scope
 * holds no workflow for the expression.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using SelleZo.Sequence.Security;
using System.Web;
using System.Xml.XPath;

using SelleZo.Sequence.Expressions;
using System.Linq.Expressions;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Expressions
{
	public class WorkflowVariablesExpressionTreeDesigner : IExpressionTreeDesigner
	{
		public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			Workflow wf = tree.ParseContext.Scope.Find(expression, typeof(Workflow)) as Workflow;
			if (wf != null)
			{
				foreach (var variable in from v in wf.Variables orderby v.Name select v)
				{
					string variableName = variable.Name;
					var defaultNamespace = tree.Factory.CreateDataFieldNode(variableName);
					defaultNamespace.Text = variableName;
					// Quotes are doubled inside the index, so a variable named a"b under Vars
					// gives Vars["a""b"].
					defaultNamespace.Expression = parentExpression + "[\"" + FixColumnName(variableName) + "\"]";
					parent.AddChildNode(defaultNamespace);
				}
			}
		}

		private string FixColumnName(string columnName)
		{
			return columnName.Replace("\"", "\"\"");
		}
	}
}
