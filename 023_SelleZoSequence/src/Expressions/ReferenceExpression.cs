namespace SelleZo.Sequence.Expressions
{
	using System;
	using SelleZo.Sequence.ComponentModel;

	/// <summary>
	/// Base class for all reference classes.
	/// </summary>
	[Serializable]
	public abstract class ReferenceExpression : WorkflowElement
	{
		/// <summary>
		/// Gets the type allowed for this instance.
		/// </summary>
		public abstract Type Type { get; }		

		/// <summary>
		/// Sets the value for the instance derived from <see cref="ReferenceExpression"/>.
		/// </summary>
		/// <param name="context"><see cref="AssignContext"/></param>
		/// <param name="value">The value to be set.</param>
		protected internal abstract void SetValue(AssignContext context, object value);
	}
}
