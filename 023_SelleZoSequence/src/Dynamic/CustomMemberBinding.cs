/*
 * A named binding whose name is fixed at construction; visits route to VisitCustomMember, which by
 * default descends into its type binding.
 */
using System;

namespace SelleZo.Sequence.Dynamic
{
	public sealed class CustomMemberBinding : NamedTypeBinding
	{
		private string name;

		internal CustomMemberBinding(string name, Type type, Binding parent)
			: base(parent, type)
		{
			this.name = name;
		}

		public override string Name
		{
			get { return name; }
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitCustomMember(this);
		}
	}
}
