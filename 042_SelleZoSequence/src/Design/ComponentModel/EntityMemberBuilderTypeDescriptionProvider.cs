namespace SelleZo.Sequence.Design.ComponentModel
{
	using System;
	using System.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Emit;
	using SelleZo.Sequence.Data.Modeling.Emit.Loaders;
	using SelleZo.Sequence.Runtime;

	/// <summary>
	/// Provides object custom type information for property browsing in <see cref="T:SelleZo.Sequence.Data.Modeling.Emit.EntityMemberBuilder"/> objects.
	/// </summary>
	internal sealed class EntityMemberBuilderTypeDescriptionProvider : TypeDescriptionProvider
	{
		private EntityQueryBuilder query;
		private EntityDataModel dataModel;
		private WorkflowContext context;
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="EntityMemberBuilderTypeDescriptionProvider"/> without a query.
		/// </summary>
		internal EntityMemberBuilderTypeDescriptionProvider()
			: this(null, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntityMemberBuilderTypeDescriptionProvider"/> for a query.
		/// </summary>
		/// <param name="query">The query definition.</param>
		internal EntityMemberBuilderTypeDescriptionProvider(EntityQueryBuilder query)
			: this(null, query, null)
		{
			this.query = query;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntityMemberBuilderTypeDescriptionProvider"/>.
		/// </summary>
		internal EntityMemberBuilderTypeDescriptionProvider(EntityDataModel dataModel, EntityQueryBuilder query, WorkflowContext context)
			: base(TypeDescriptor.GetProvider(typeof(EntityMemberBuilder)))
		{
			this.dataModel = dataModel;
			this.query = query;
			this.context = context;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The query definition.
		/// </summary>
		internal EntityQueryBuilder Query
		{
			get { return this.query; }
		}

		/// <summary>
		/// The data model.
		/// </summary>
		internal EntityDataModel DataModel
		{
			get { return this.dataModel; }
		}

		/// <summary>
		/// The workflow context.
		/// </summary>
		internal WorkflowContext Context
		{
			get { return this.context; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets a type descriptor for the specified object.
		/// </summary>
		/// <param name="objectType">The type of object for which to retrieve the type descriptor.</param>
		/// <param name="instance">An instance of the type.  Can be null if no instance was passed to the constructor.</param>
		/// <returns>An <see cref="T:System.ComponentModel.ICustomTypeDescriptor"/> that can provide metadata for the type.</returns>
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			// The base descriptor is fetched first and passed on as the parent of the custom
			// descriptors.
			ICustomTypeDescriptor baseDescriptor = base.GetTypeDescriptor(objectType, instance);

			EntityMemberBuilder member = instance as EntityMemberBuilder;
			if (member != null)
			{
				// The association check comes before the property check. A null instance, or a
				// member of any other kind, gets the unmodified base descriptor.
				if (member is EntityAssociationBuilder)
				{
					return new EntityAssociationBuilderDescriptor(Query, (EntityAssociationBuilder)member, baseDescriptor);
				}
				else if (member is EntityPropertyBuilder)
				{
					return new EntityPropertyBuilderDescriptor(DataModel, Query, (EntityPropertyBuilder)member, Context, baseDescriptor);
				}
			}

			// No extensions available. Return base descriptor.
			return baseDescriptor;
		}

		#endregion
	}
}
