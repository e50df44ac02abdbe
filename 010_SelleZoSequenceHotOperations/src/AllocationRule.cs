/*
 * An if/then/else node in an allocation statement tree. Its condition is invoked against the
 * context's runtime, and the chosen branch is evaluated against the same context. Nested rules
 * therefore share one GroupAllocations and one stop flag.
 */
using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.HotOperations.ComponentModel;
using SelleZo.Sequence.HotOperations.Diagnostics;
namespace SelleZo.Sequence.HotOperations
{
	[Serializable]
	public sealed class AllocationRule : AllocationStatement
	{
		public AllocationRule()
			: base()
		{}

		[PlanRuleMandatoryFieldValidationRule]
		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set<string>("Name", value); }
		}

		[PlanRuleMandatoryFieldValidationRule]
		[PlanRuleValidExpressionValidationRule(typeof(bool), casting: false)]
		public SqExpression IfCondition
		{
			get { return Get<SqExpression>("IfCondition"); }
			set { Set<SqExpression>("IfCondition", value); }
		}

		[PlanRuleMandatoryFieldValidationRule]
		[PlanRuleValidExpressionValidationRule(typeof(int), casting: true)]
		[PlanRuleValidResourceGroupValidationRule]
		public AllocationStatement ThenStatement
		{
			get { return Get<AllocationStatement>("ThenStatement"); }
			set { Set<AllocationStatement>("ThenStatement", value); }
		}

		public AllocationStatement ElseStatement
		{
			get { return Get<AllocationStatement>("ElseStatement"); }
			set { Set<AllocationStatement>("ElseStatement", value); }
		}

		internal override void Evaluate(IAllocationContext ctx)
		{
			DiagnosticUtility.TraceAllocationRuleEvaluationStarted(ctx, this.IfCondition);

			if (ctx.StopEvaluation)
			{
				return;
			}

			// The cast requires the expression to yield a bool; a null or non-bool result makes it
			// throw.
			bool conditionResult = (bool)this.IfCondition.Invoke(ctx.Runtime);

			DiagnosticUtility.TraceAllocationRuleEvaluationResult(ctx, this.IfCondition, conditionResult);

			if (conditionResult)
			{
				this.ThenStatement.Evaluate(ctx);
			}
			else
			{
				// ElseStatement is optional, so a false condition with no else adds nothing.
				if (this.ElseStatement != null)
				{
					this.ElseStatement.Evaluate(ctx);
				}
			}
		}

		/// <summary>
		/// Hands the condition to the visitor as an expression, then both branches as statements,
		/// in that order.
		/// </summary>
		internal override void Accept(AllocationStatementVisitor visitor)
		{
			visitor.VisitExpression(this.IfCondition);
			visitor.Visit(this.ThenStatement);
			visitor.Visit(this.ElseStatement);
		}
	}
}
