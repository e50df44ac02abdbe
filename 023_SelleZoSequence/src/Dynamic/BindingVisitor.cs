/*
 * Walks a tree of bindings by double dispatch: Visit hands each non-null binding to its Accept
 * method, which calls back the Visit method for its own kind. The default methods then recurse
 * into child bindings, so a subclass overrides only the kinds it cares about and calls the base
 * method to keep descending.
 */
namespace SelleZo.Sequence.Dynamic
{
	internal abstract class BindingVisitor
	{
		/// <summary>
		/// A null binding is skipped, so callers can pass optional children, such as an absent type
		/// builder, without checking first.
		/// </summary>
		protected internal virtual void Visit(Binding binding)
		{
			if (binding != null)
				binding.Accept(this);
		}

		#region Specific binding types

		/// <summary>
		/// Member, parameter, list-item and custom-member bindings all funnel here and descend into
		/// the binding's type.
		/// </summary>
		protected internal virtual void VisitNamed(NamedTypeBinding binding)
		{
			Visit(binding.TypeBinding);
		}

		protected internal virtual void VisitMember(MemberBinding binding)
		{
			VisitNamed(binding);
		}

		protected internal virtual void VisitParameter(ParameterBinding binding)
		{
			VisitNamed(binding);
		}

		protected internal virtual void VisitListItem(ListItemBinding binding)
		{
			VisitNamed(binding);
		}

		protected internal virtual void VisitCustomMember(CustomMemberBinding binding)
		{
			VisitNamed(binding);
		}

		protected internal virtual void VisitType(TypeBinding binding) { }

		protected internal virtual void VisitPrimitiveType(PrimitiveTypeBinding binding)
		{
			VisitType(binding);
		}

		/// <summary>
		/// Visits the type itself first, then its type builder, members, methods and custom
		/// members, in that order.
		/// </summary>
		protected internal virtual void VisitTypeType(TypeTypeBinding binding)
		{
			VisitType(binding);

			Visit(binding.TypeBuilder);

			foreach (var member in binding.Members)
				Visit(member);

			foreach (var member in binding.Methods)
				Visit(member);

			foreach (var member in binding.CustomMembers)
				Visit(member);
		}

		protected internal virtual void VisitListType(ListTypeBinding binding)
		{
			VisitType(binding);

			foreach (var item in binding.Bindings)
				Visit(item);
		}

		protected internal virtual void VisitMethod(MethodBinding binding)
		{
			foreach (var parameter in binding.Parameters)
				Visit(parameter);
		}

		protected internal virtual void VisitWebMethod(WebMethodBinding binding)
		{
			VisitMethod(binding);

			foreach (var header in binding.Headers)
				Visit(header);
		}

		protected internal virtual void VisitTypeBuilder(TypeBuilderBinding binding) { }

		#endregion
	}
}
