namespace SelleZo.Sequence.Expressions
{
	using System;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Diagnostics;

    /// <summary>
    /// Assing expression colleciton to be executed during expression solving
    /// </summary>
    [Serializable]
	public sealed class AssignExpressionCollection : WorkflowElementCollection<AssignExpression>
    {
        internal AssignExpressionCollection(string qualifiedName, WorkflowElement owner)
			: base(qualifiedName, owner)
		{ }

        private AssignExpressionCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{ }

		/// <summary>
		/// Invokes all assingements.
		/// </summary>
		/// <param name="context">Context</param>
		public void Invoke(AssignContext context)
		{
			this.Invoke(context, false);
		}

		/// <summary>
		/// Invokes all assingements.
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="throwOnError">Throw on error</param>
		public void Invoke(AssignContext context, bool throwOnError)
		{
			// Each assignment runs independently: with throwOnError false a failure is logged and
			// the loop goes on, and with it true the first failure stops the remaining
			// assignments.
			foreach (var assignExpression in this)
			{
				try
				{
					assignExpression.Invoke(context, throwOnError);
				}
				catch (Exception ex)
				{
					if (DiagnosticUtility.Runtime.ShouldTraceError)
					{
						DiagnosticUtility.Runtime.TraceErrorData(ex);
                    }

                    if (throwOnError)
					{
						throw ex;
					}
				}
			}
		}
    }
}
