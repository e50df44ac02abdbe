using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Linq = System.Linq.Expressions;

namespace SelleZo.Sequence.HotOperations
{
	//Determines in advance the workflow variables used by the allocation and prioritization statements of the default Plan
	internal sealed class HotOperationSolutionState
	{
		private readonly HotOperationSolution solution;
		private volatile IEnumerable<string> allocationVariablesInUse;
		private IEnumerable<string> prioritizationVariablesInUse;
		private readonly object variablesInUseLockObject = new object();

		internal HotOperationSolutionState(HotOperationSolution solution)
		{
			this.solution = solution;
		}

		internal HotOperationSolution Solution
		{
			get { return this.solution; }
		}

		/// <summary>
		/// Names of variables read by the default plan's allocation rules, computed on first
		/// access.
		/// </summary>
		internal IEnumerable<string> AllocationVariablesInUse
		{
			get
			{
				this.EnsureVariablesInUse();
				return this.allocationVariablesInUse;
			}
		}

		/// <summary>
		/// Names of variables read by the default plan's prioritization rules. Both lists are
		/// filled in the same pass.
		/// </summary>
		internal IEnumerable<string> PrioritizationVariablesInUse
		{
			get
			{
				this.EnsureVariablesInUse();
				return this.prioritizationVariablesInUse;
			}
		}

		/// <summary>
		/// Double-checked lock, so the scan runs once even when several threads read at the same
		/// time. Only the allocation field is tested, so both fields must be assigned together
		/// inside the lock.
		/// </summary>
		private void EnsureVariablesInUse()
		{
			if (this.allocationVariablesInUse == null)
			{
				lock (this.variablesInUseLockObject)
				{
					if (this.allocationVariablesInUse == null)
					{
						var masterWorkflow = solution.MasterWorkflow != null ? solution.MasterWorkflow.Workflow : null;

						// With no master workflow, nothing is assigned. Both properties then
						// return null, and the scan is tried again on the next access.
						if (masterWorkflow != null)
						{
							var context = new VariablesInUseContext(HotOperationsExtensions.GetDefaultPlan(this.solution), masterWorkflow);

							//Explanation: Both Finders act in the same Context. Finally, all parsed variables from all statements are collected 
							AllocationStatementVariablesInUseFinder.Find(context);
							PrioritizationStatementVariablesInUseFinder.Find(context);

							// Copies are published, so later changes to the context lists cannot
							// reach callers.
							this.prioritizationVariablesInUse = new List<string>(context.PrioritizationVariablesInUse);
							this.allocationVariablesInUse = new List<string>(context.AllocationVariablesInUse);
						}
					}
				}
			}
		}

		//The container handling data required by the Finders
		private class VariablesInUseContext
		{
			private readonly Workflow masterWorkflow;
			private readonly IList<string> allocationVariablesInUse;
			private readonly IList<string> prioritizationVariablesInUse;
			private readonly ExpressionParseContext parseContext;
			private Plan plan;

			internal VariablesInUseContext(Plan plan, Workflow masterWorkflow)
			{
				this.plan = plan;
				this.masterWorkflow = masterWorkflow;
				this.allocationVariablesInUse = new List<string>();
				this.prioritizationVariablesInUse = new List<string>();
				this.parseContext = ExpressionParseContext.Create(masterWorkflow);
			}

			internal Plan Plan
			{
				get { return this.plan; }
			}

			internal ExpressionParseContext ParseContext
			{
				get { return this.parseContext; }
			}

			internal IList<string> AllocationVariablesInUse
			{
				get { return this.allocationVariablesInUse; }
			}

			internal IList<string> PrioritizationVariablesInUse
			{
				get { return this.prioritizationVariablesInUse; }
			}
		}

		//Collect usages of Variables in the AllocationStatemens of the default Plan
		private class AllocationStatementVariablesInUseFinder : AllocationStatementVisitor
		{
			private VariablesInUseContext context;

			private AllocationStatementVariablesInUseFinder(VariablesInUseContext context)
			{
				this.context = context;
			}

			internal static void Find(VariablesInUseContext context)
			{
				var finder = new AllocationStatementVariablesInUseFinder(context);

				// Each rule goes through Visit, so null rules are skipped.
				foreach (AllocationRule rule in context.Plan.AllocationRuleSet.Items)
				{
					finder.Visit(rule);
				}
			}

			internal override void VisitExpression(SqExpression expression)
			{
				// An expression that fails to parse or to walk adds no names and does not stop the
				// scan of the remaining rules.
				try
				{
					//Parse an serialized expression retrieved from the default Plan
					var e = expression.Parse(context.ParseContext);
					//And find all worlflow variable usages within
					ExpressionVariablesInUseFinder.Find(context.AllocationVariablesInUse, e);
				}
				catch
				{
				}
			}
		}

		//Collect usages of Variables in the PrioritizationStatemens of the default Plan
		private class PrioritizationStatementVariablesInUseFinder : PrioritizationStatementVisitor
		{
			private VariablesInUseContext context;

			private PrioritizationStatementVariablesInUseFinder(VariablesInUseContext context)
			{
				this.context = context;
			}

			internal static void Find(VariablesInUseContext context)
			{
				var finder = new PrioritizationStatementVariablesInUseFinder(context);

				// Same walk as the allocation finder, over the prioritization rule set.
				foreach (PrioritizationRule rule in context.Plan.PrioritizationRuleSet.Items)
				{
					finder.Visit(rule);
				}
			}

			internal override void VisitExpression(SqExpression expression)
			{
				// Failures are swallowed here too, so the resulting list may be partial.
				try
				{
					//Parse an serialized expression retrieved from the default Plan
					var e = expression.Parse(context.ParseContext);
					//And find all worlflow variable usages within
					ExpressionVariablesInUseFinder.Find(context.PrioritizationVariablesInUse, e);
				}
				catch
				{
				}
			}
		}
		private class ExpressionVariablesInUseFinder : SelleZo.Sequence.Linq.Expressions.ExpressionVisitor
		{
			/// <summary>
			/// The dictionary type is resolved by name from the assembly that holds Workflow. If it
			/// is not found, the value is null, no method matches and no names are collected.
			/// </summary>
			private static readonly Type workflowVariablesDictionaryType = Type.GetType("SelleZo.Sequence.WorkflowVariableDictionary, " + typeof(Workflow).Assembly.FullName);
			private IList<string> variablesInUse;

			private ExpressionVariablesInUseFinder(IList<string> variablesInUse)
			{
				this.variablesInUse = variablesInUse;
			}

			//Visits the expression tree and collects the usages of the workflow variables
			internal static void Find(IList<string> variablesInUse, Expression e)
			{
				new ExpressionVariablesInUseFinder(variablesInUse).Visit(e);
			}

			//Workflow variables should be referenced with an object indexer call on the WorkflowVaraibleDictionary by passing the possible Variable name as a single parameter
			protected override Expression VisitMethodCall(MethodCallExpression m)
			{
				// Only indexer reads whose key is a single string constant are counted. A name
				// computed at run time cannot be known here and is not collected.
				if (
					m.Method.DeclaringType == ExpressionVariablesInUseFinder.workflowVariablesDictionaryType 
					&& m.Method.Name == "get_Item"
					&& m.Arguments.Count == 1
					&& m.Arguments[0].NodeType == ExpressionType.Constant
					&& m.Arguments[0].Type == typeof(string)
					)
				{
					var name = (string)((ConstantExpression)m.Arguments[0]).Value;

					// Keeps the list free of duplicates, since several rules may read the same
					// variable.
					if (!this.variablesInUse.Contains(name))
					{
						this.variablesInUse.Add(name);
					}
				}

				// The base visit still runs, so calls nested in the arguments or object are also
				// inspected.
				return base.VisitMethodCall(m);
			}
		}
	}
}
