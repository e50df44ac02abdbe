/*
 * Describes references to data fields through expression text. The abstract base stores the
 * expression string. One subclass pairs it with a workflow variable name, and the other resolves
 * it at run time to an activity instance and a field name. ActivityInstanceDataFieldReference
 * analyzes its expression once, caches a generated lookup expression and the field name in
 * non-serialized fields, and reuses them on later Invoke calls.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public abstract class DataFieldReference : WorkflowElement
	{
		protected DataFieldReference()
		{
		}

		protected DataFieldReference(string expression)
		{
			Expression = expression;
		}

		/// <summary>
		/// Gets or sets the expression used to reference the data field.
		/// </summary>
		/// <remarks>
		/// Depending of the value the expression will reference different things. 
		/// </remarks>
		public string Expression
		{
			get { return Get<string>("Expression"); }
			set { Set<string>("Expression", value); }
		}
	}

	[Serializable]
	public sealed class WorkflowVariableDataFieldReference : DataFieldReference
	{
		public WorkflowVariableDataFieldReference()
		{
		}

		public WorkflowVariableDataFieldReference(string expression, string variableName) :
			base(expression)
		{
			VariableName = variableName;
		}

		/// <summary>
		/// Gets or sets the workflow variable name.
		/// </summary>
		public string VariableName
		{
			get { return Get<string>("VariableName"); }
			set { Set<string>("VariableName", value); }
		}
	}

	[Serializable]
	public sealed class ActivityInstanceDataFieldReference : DataFieldReference
	{
		[NonSerialized] string dataFieldName;
		[NonSerialized] SqExpression activityInstanceExpression;
		[NonSerialized] bool isInitialized;

		public ActivityInstanceDataFieldReference()
		{
		}

		public ActivityInstanceDataFieldReference(string expression) :
			base(expression)
		{
		}

		/// <summary>
		/// Both outputs are null when the expression is empty or names no activity; otherwise
		/// fieldName comes from the cached analysis and the instance from evaluating the cached
		/// lookup against args.
		/// </summary>
		public void Invoke(out ActivityInstance activityInstance, out string fieldName, params object[] args)
		{
			activityInstance = null;
			fieldName = null;

			var expression = Expression;
			if (String.IsNullOrEmpty(expression))
			{
				return;
			}

			// Double-checked lock on this object so the analysis runs once per instance; because
			// the cached fields are NonSerialized, a deserialized copy runs it again.
			if (!isInitialized)
			{
				lock (this)
				{
					if (!isInitialized)
					{
						var context = ExpressionParseContext.Create(args);
						var info = SqExpressionAnlyzer.Analyze(SqExpression.Object(expression), context);
						if (info.HasActivity)
						{
							// Builds a call to rt.WorkflowInstance.Activity with the analyzed
							// activity's name as a string literal, escaping any embedded double
							// quotes.
							activityInstanceExpression = SqExpression.Object("rt.WorkflowInstance.Activity(\"" + info.Activity.Name.Replace("\"", "\\\"") + "\")");
							dataFieldName = info.DataFieldName;
						}

						// Set even when no activity was found, so the analysis is not repeated and
						// later calls return nulls.
						isInitialized = true;
					}
				}
			}

			if (activityInstanceExpression != null)
			{
				fieldName = dataFieldName;
				activityInstance = ExtractActivityInstance(activityInstanceExpression.Invoke<object>(args));
			}
		}

		/// <summary>
		/// Returns the owner of the last view in a view sequence, the owner of a single view, and
		/// null for anything else, including an empty sequence.
		/// </summary>
		ActivityInstance ExtractActivityInstance(object activityInstance)
		{
			if (activityInstance == null)
			{
				return null;
			}

			ActivityInstance result = null;
			if (activityInstance is ActivityViewEnumerable)
			{
				var last = ((ActivityViewEnumerable)activityInstance).LastOrDefault();
				if (last != null)
				{
					result = last.Owner;
				}
			}
			else if (activityInstance is ActivityView)
			{
				result = ((ActivityView)activityInstance).Owner;
			}

			return result;
		}

		/// <summary>
		/// Lets a plain string be assigned wherever this reference type is expected.
		/// </summary>
		public static implicit operator ActivityInstanceDataFieldReference(string expression)
		{
			return new ActivityInstanceDataFieldReference { Expression = expression };
		}
	}
}
