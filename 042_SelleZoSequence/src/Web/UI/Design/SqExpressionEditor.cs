namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.ComponentModel.Design;
	using System.Web.UI.Design;
	using SelleZo.Sequence.Utility;

	/// <summary>
	/// <see cref="ExpressionEditor"/> implementation for SQ process model.
	/// </summary>
	public sealed class SqExpressionEditor : ExpressionEditor
	{
		#region ExpressionEditor Members

		/// <summary>
		/// Returns the evaluated result of an expression at design time. 
		/// </summary>
		/// <param name="expression">The expression to evaluate.</param>
		/// <param name="parseTimeData">The parse-time data for this expression.</param>
		/// <param name="propertyType">The type of the property that the expression will be assigned to.</param>
		/// <param name="serviceProvider">The design-time service provider.</param>
		/// <returns>The evaluated default value of the given property type if it has one; otherwise, the default value of the runtime type.</returns>
		public override object EvaluateExpression(string expression, object parseTimeData, Type propertyType, IServiceProvider serviceProvider)
		{
			// Get the default value for the value type.
			return TypeUtil.GetDefaultValue(propertyType);
		}

		/// <summary>
		/// Returns an object that implements the <see cref="ExpressionEditorSheet"/> class.
		/// </summary>
		/// <param name="expression">The expression being edited.</param>
		/// <param name="serviceProvider">A service provider object used to obtain services at design time.</param>
		/// <returns>An instance of <see cref="ExpressionEditorSheet"/> containing the editor UI for this expression editor.</returns>
		public override ExpressionEditorSheet GetExpressionEditorSheet(string expression, IServiceProvider serviceProvider)
		{
			// The sheet receives the expression unchanged. Whatever it returns becomes the edited
			// expression.
			return new SqExpressionEditorSheet(expression, serviceProvider);
		}

		#endregion
	}
}
