/*
 * Analyzes an expression and returns an SqExpressionInfo describing it. Public overloads parse
 * SqExpression text first and then funnel into one private method. That method runs a
 * SqExpressionVisitor over the context's data sources, its aggregate expression and finally the
 * expression itself, and returns the info the visitor collected.
 */
using System;
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Expressions
{
	[Obsolete]
	public static class SqExpressionAnlyzer
	{
		public static SqExpressionInfo Analyze(SqExpression expression, Workflow wf, Activity act)
		{
			return SqExpressionAnlyzer.Analyze(expression.Parse(wf, act), wf, act);
		}

		public static SqExpressionInfo Analyze(Expression expression, Workflow wf, Activity act)
		{
			return Analyze(expression, (ExpressionParseContext)null, wf, act);
		}

		public static SqExpressionInfo Analyze(SqExpression expression, ExpressionParseContext context)
		{
			return SqExpressionAnlyzer.Analyze(expression.Parse(context), context);
		}

		/// <summary>
		/// Workflow and activity come from the context's runtime expression only when it has a
		/// workflow view; otherwise the visitor gets nulls. The context itself must not be null
		/// here.
		/// </summary>
		public static SqExpressionInfo Analyze(Expression expression, ExpressionParseContext context)
		{
			var rt = context.RuntimeExpr;
			Workflow wf = null;
			Activity act = null;

			if (rt != null && rt.WorkflowInstance != null)
			{
				wf = rt.WorkflowInstance == null ? null : rt.WorkflowInstance.Workflow;
				act = rt.ActivityInstance == null ? null : rt.ActivityInstance.Activity;
			}

			return SqExpressionAnlyzer.Analyze(expression, context, wf, act);
		}

		/// <summary>
		/// Data sources and the aggregate expression are visited before the expression itself; a
		/// null context skips them.
		/// </summary>
		private static SqExpressionInfo Analyze(Expression expression, ExpressionParseContext context, Workflow wf, Activity act)
		{
			var analyzer = new SqExpressionVisitor(wf, act);

			if (context != null)
			{
				foreach (var dataSource in context.DataSources)
				{
					analyzer.VisitInternal(dataSource);
				}

				analyzer.VisitInternal(context.AggregateExpression);
			}

			analyzer.VisitInternal(expression);

			return analyzer.Info;
		}
	}
}
