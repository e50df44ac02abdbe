/*
 * Lists a workflow's statistics under the parent node, one data-field node per statistic item, in
 * the order the collection gives them. Each node's expression indexes the parent by statistic
 * name.
 */
using System;
using System.Security.Permissions;
using SelleZo.Sequence.Security;
using System.Web;
using System.Xml.XPath;

using SelleZo.Sequence.Expressions;
using System.Linq.Expressions;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Design.Expressions
{
	public class WorkflowStatisticsExpressionTreeDesigner : IExpressionTreeDesigner
	{
		public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			Workflow wf = tree.ParseContext.Scope.Find(expression, typeof(Workflow)) as Workflow;
			if (wf != null)
			{
				foreach (var statistic in wf.Statistics.StatisticItems)
				{
					string statisticName = statistic.Name;
					var defaultNamespace = tree.Factory.CreateDataFieldNode(statisticName);
					defaultNamespace.Text = statisticName;
					// Quotes in the name are doubled, so a statistic named Avg "x" under Stats
					// gives Stats["Avg ""x"""].
					defaultNamespace.Expression = parentExpression + "[\"" + FixColumnName(statisticName) + "\"]";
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
