using System;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// A leaf value (number, text, date, XML node...): only null or an expression.
	/// </summary>
	public sealed class PrimitiveTypeBinding : TypeBinding
	{
		internal PrimitiveTypeBinding(Type type, Binding parent)
			: base(type, parent)
		{
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitPrimitiveType(this);
		}
	}
}
