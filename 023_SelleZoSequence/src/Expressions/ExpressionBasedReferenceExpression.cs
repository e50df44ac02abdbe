using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Expressions
{
	using System;

	/// <summary>
	/// Base class for the
	/// <see cref="ReferenceExpression"/> classes that use <see cref="SqExpression"/>
	/// </summary>
	[Serializable]
	public abstract class ExpressionBasedReferenceExpression : ReferenceExpression
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ExpressionBasedReferenceExpression"/> class.
		/// </summary>
		public ExpressionBasedReferenceExpression()
		{
		}

		/// <summary>
		/// Gets or sets <see cref="SqExpression"/>
		/// </summary>
		public virtual SqExpression Expression
		{
			get { return Get<SqExpression>("Expression"); }
			set { Set("Expression", value); }
		}
	}
}
