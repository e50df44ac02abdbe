namespace SelleZo.Sequence.Expressions
{
	using System;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.ProcessModel;
	using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Used for assigning values during ProcessExpression solving
    /// </summary>
    [Serializable]
	public sealed class AssignExpression : WorkflowElement
	{
		/// <summary>
		/// To expression
		/// </summary>
		public ReferenceExpression To
		{
			get { return Get<ReferenceExpression>("To"); }
			set { Set("To", value); }
		}

		/// <summary>
		/// Value Expression
		/// </summary>
		[ExpressionValidation(IsRequired = true)]
		public SqExpression Value
		{
			get { return Get<SqExpression>("Value"); }
			set { Set("Value", value); }
		}

		/// <summary>
		/// Assign operation
		/// </summary>
		/// <param name="context">Assign context</param>
		public void Invoke(AssignContext context)
		{
			this.Invoke(context, false);
		}

		/// <summary>
		/// Assign operation
		/// </summary>
		/// <param name="context">Assign context</param>
		/// <param name="throwOnError">Throw on error</param>
		public void Invoke(AssignContext context, bool throwOnError)
		{
			try
			{
				// A reference with no type accepts any value.
				var targetType = this.To.Type ?? typeof(object);
				var value = this.Value.Invoke(throwOnError, context.ValueParameter);

				// A failed conversion throws here, and the catch below then logs it and rethrows
				// only when throwOnError is set.
				if (!TypeUtil.TryConvertValue(value, targetType, out object convertedValue))
				{
					throw SelleZo.Sequence.Utility.ThrowUtil.CannotConvertType(value, targetType);
				}

				this.To.SetValue(context, convertedValue);
			}
			catch (Exception ex)
			{
				if (DiagnosticUtility.Runtime.ShouldTraceError)
				{
					DiagnosticUtility.Runtime.TraceErrorData(ex);
				}

				if (throwOnError)
				{
					// "throw ex" resets the stack trace to this point.
					throw ex;
				}
			}
		}
	}
}
