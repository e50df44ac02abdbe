/*
 * Abstract binding with a settable IsNull flag; its visits route to VisitTypeBuilder, which is a
 * leaf in the default visitor.
 */
namespace SelleZo.Sequence.Dynamic
{
	public abstract class TypeBuilderBinding : Binding
	{
		public abstract bool IsNull { get; set; }

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitTypeBuilder(this);
		}

		protected TypeBuilderBinding(Binding parent) : base(parent) { }
	}
}
