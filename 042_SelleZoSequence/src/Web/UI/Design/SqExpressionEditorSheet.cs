namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.Web.UI.Design;

	/// <summary>
	/// <see cref="ExpressionEditorSheet"/> implementation for SQ process model.
	/// </summary>
	public class SqExpressionEditorSheet : ExpressionEditorSheet
	{
		/// <summary>
		/// Assigned only in the constructor, so GetExpression returns the expression given at
		/// creation.
		/// </summary>
		private string expression;

		/// <summary>
		/// Initializes a new instance of the <see cref="SqExpressionEditorSheet"/> class.
		/// </summary>
		/// <param name="expression">The expression being edited.</param>
		/// <param name="serviceProvider">A service provider object used to obtain services at design time.</param>
		public SqExpressionEditorSheet(string expression, IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
			this.expression = expression;
		}

		/// <summary>
		/// Returns the expression that the user modified in the ExpressionEditorSheet control.
		/// </summary>
		/// <returns>The expression.</returns>
		public override string GetExpression()
		{
			// Null and empty both come back as String.Empty, so callers never receive null.
			if (!String.IsNullOrEmpty(this.expression))
			{
				return this.expression;
			}

			return String.Empty;
		}
	}
}
