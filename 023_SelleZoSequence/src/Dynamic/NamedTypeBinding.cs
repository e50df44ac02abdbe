/*
 * A binding for a named slot that owns exactly one TypeBinding for the slot's type. It passes
 * Load, Save and ToExpression straight to that binding, so a subclass adds only its name.
 */
using System;
using System.Xml.Linq;
using LinqExpression = System.Linq.Expressions.Expression;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// A named slot (member, parameter, list item) whose value is described by a type binding.
	/// </summary>
	public abstract class NamedTypeBinding : Binding
	{
		private readonly Type type;
		private readonly TypeBinding typeBinding;

		protected NamedTypeBinding(Binding parent, Type type)
			: base(parent)
		{
			// A by-ref type such as Int32& is stored as its element type, Int32, so ref and out
			// parameters bind like plain values.
			this.type = type.IsByRef ? type.GetElementType() : type;
			// The slot passes itself as parent of its type binding.
			this.typeBinding = CreateType(this.type, this);
		}

		public abstract string Name { get; }

		public Type Type => type;

		public TypeBinding TypeBinding => typeBinding;

		protected internal override void Load(XContainer xContainer)
		{
			typeBinding.Load(xContainer);
		}

		protected internal override void Save(XContainer xContainer)
		{
			typeBinding.Save(xContainer);
		}

		protected internal override LinqExpression ToExpression(BindingContext ctx)
		{
			return typeBinding.ToExpression(ctx);
		}
	}
}
