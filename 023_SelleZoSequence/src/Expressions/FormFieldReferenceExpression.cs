using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.ProcessModel.Runtime;

namespace SelleZo.Sequence.Expressions
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Represents the <see cref="ReferenceExpression"/> that is bound to a form field.
	/// </summary>
	[Serializable]
	public sealed class FormFieldReferenceExpression : ExpressionBasedReferenceExpression
	{
		/// <summary>
		/// The parse result is not serialized and is rebuilt lazily after deserialization.
		/// </summary>
		[NonSerialized]
		private SqExpressionInfo expressionInfo;

		/// <summary>
		/// Initializes a new instance of <see cref="FormFieldReferenceExpression"/> class.
		/// </summary>
		public FormFieldReferenceExpression()
			: base()
		{
		}

		/// <summary>
		/// Gets or sets <see cref="SqExpression"/>
		/// </summary>
		public override SqExpression Expression
		{
			get { return base.Expression; }
			set 
			{ 
				base.Expression = value;
				// Clears the cached analysis so that the next read reparses the new expression.
				this.expressionInfo = null;
			}
		}

		/// <summary>
		/// Gets the type allowed for this instance.
		/// </summary>
		[NonPersistable]
		public override Type Type
		{
			get 
			{ 
				var expressionInfo = this.ExpressionInfo;

				if (expressionInfo != null)
				{
					return expressionInfo.ReturnType;
				}
				
				// An unset, empty or unparsable expression gives object, which accepts any value.
				return typeof(object); 
			}
		}

		internal SqExpressionInfo ExpressionInfo
		{
			get
			{ 
				EnsureExpressionInfo();
				return this.expressionInfo;
			}
		}

		/// <summary>
		/// Sets the data field value of the <see cref="FormInstanceRow"/> in <see cref="AssignContext.OperationContext"/> by the specified <see cref="SqExpression"/>.
		/// </summary>
		protected internal override void SetValue(AssignContext context, object value)
		{
			// Only form rows are written; any other context is silently ignored.
			var operationContext = context.OperationContext as FormInstanceRow;

			if (operationContext != null)
			{
				var expressionInfo = this.ExpressionInfo;

				if (expressionInfo != null && expressionInfo.HasDataField)
				{
					// The dictionary is case-insensitive so the data field name matches regardless
					// of casing, and only this one field is loaded into the row.
					IDictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

					parameters[expressionInfo.DataFieldName] = value;

					operationContext.Load(parameters);
				}
			}
		}

		private void EnsureExpressionInfo()
		{
			// Double-checked locking means the expression is analysed at most once per instance;
			// an empty expression leaves the cache null and it is checked again on every access.
			if (this.expressionInfo == null)
			{
				lock (this.SyncRoot)
				{
					if (this.expressionInfo == null)
					{
						var expression = this.Expression;

						if (expression != null && expression != SqExpression.Empty)
						{
							var context = this.CreateExpressionParseContext();
							this.expressionInfo = SqExpressionAnlyzer.Analyze(expression, context);
						}
					}
				}
			}
		}

		private Compilation.ExpressionParseContext CreateExpressionParseContext()
		{
			// Parses in the scope of the nearest enclosing Activity or Workflow, so that its
			// variables resolve; with neither, a default context is used.
			var current = this.Parent;

			while (current != null)
			{
				if (current is Activity || current is Workflow)
				{
					return Compilation.ExpressionParseContext.Create(current);
				}

				current = current.Parent;
			}

			return Compilation.ExpressionParseContext.Create();
		}
	}
}
