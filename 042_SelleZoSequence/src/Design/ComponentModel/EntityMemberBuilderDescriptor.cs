namespace SelleZo.Sequence.Design.ComponentModel
{
	using System.ComponentModel;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Emit;

	/// <summary>
	/// Implements a type descriptor that provides information schema extensions for property browsing in <see cref="T:SelleZo.Sequence.Data.Modeling.Emit.EntityMemberBuilder"/> objects.
	/// </summary>
	/// <remarks>
	/// The type of the object being viewed, along with any extensions associated with it, are returned through
	/// a PropertyDescriptor.
	/// </remarks>
	internal abstract class EntityMemberBuilderDescriptor : CustomTypeDescriptor
	{
		private EntityMemberBuilder member;
		private EntityQueryBuilder query;
		private ICustomTypeDescriptor parent;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="EntityMemberBuilderDescriptor"/>.
		/// </summary>
		/// <param name="query">The query definition.</param>
		/// <param name="member">The <see cref="EntityMemberBuilder"/> which property descriptors will be provided for.</param>
		/// <param name="parent">Parent custom type descriptor.</param>
		internal EntityMemberBuilderDescriptor(EntityQueryBuilder query, EntityMemberBuilder member, ICustomTypeDescriptor parent)
			: base(parent)
		{
			// The query may be null when the provider was built without one. Subclasses receive it
			// as given.
			this.query = query;
			this.member = member;
			this.parent = parent;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Extended member object.
		/// </summary>
		protected internal EntityMemberBuilder Member
		{
			get { return this.member; }
		}

		/// <summary>
		/// The query definition.
		/// </summary>
		protected internal EntityQueryBuilder Query
		{
			get { return this.query; }
		}

		/// <summary>
		/// Local <see cref="ICustomTypeDescriptor"/> instance.
		/// </summary>
		protected ICustomTypeDescriptor Parent
		{
			get { return this.parent; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the properties for this instance of a component.
		/// </summary>
		/// <returns>A <see cref="T:PropertyDescriptorCollection"/> containing the properties for this object.</returns>
		public override PropertyDescriptorCollection GetProperties()
		{
			// Routes the parameterless overload through the filtered one, so a subclass's
			// GetProperties(Attribute[]) filtering applies to both calls.
			return GetProperties(null);
		}

		#endregion
	}
}
