namespace SelleZo.Sequence.Design.ComponentModel
{
	using System.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Data.Modeling.Emit;
	using SelleZo.Sequence.Runtime;

	/// <summary>
	/// Implements a type descriptor for property browsing in <see cref="T:SelleZo.Sequence.Data.Modeling.Emit.EntityPropertyBuilder"/>
	/// objects: the property grid's selected object in the table editors, which read the edited property back from it.
	/// </summary>
	internal class EntityPropertyBuilderDescriptor : EntityMemberBuilderDescriptor
	{
		private EntityDataModel dataModel;
		private EntityPropertyBuilder property;
		private WorkflowContext context;

		/// <summary>
		/// Initializes a new instance of the <see cref="EntityPropertyBuilderDescriptor"/>.
		/// </summary>
		internal EntityPropertyBuilderDescriptor(EntityDataModel dataModel, EntityQueryBuilder query, EntityPropertyBuilder property, WorkflowContext context, ICustomTypeDescriptor parent)
			: base(query, property, parent)
		{
			this.dataModel = dataModel;
			this.property = property;
			this.context = context;
		}

		/// <summary>
		/// Extended property object.
		/// </summary>
		protected internal EntityPropertyBuilder Property
		{
			get { return this.property; }
		}

		/// <summary>
		/// The data model the property belongs to.
		/// </summary>
		protected internal EntityDataModel DataModel
		{
			get { return this.dataModel; }
		}

		/// <summary>
		/// The workflow context the model is edited in.
		/// </summary>
		protected internal WorkflowContext Context
		{
			get { return this.context; }
		}
	}
}
