namespace SelleZo.Sequence.Design.ComponentModel
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Emit;

	/// <summary>
	/// Implements a type descriptor that provides information schema extensions for property browsing in <see cref="T:SelleZo.Sequence.Data.Modeling.Emit.EntityAssociationBuilder"/> objects.
	/// </summary>
	internal class EntityAssociationBuilderDescriptor : EntityMemberBuilderDescriptor
	{
		private EntityAssociationBuilder association;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="EntityAssociationBuilderDescriptor"/>.
		/// </summary>
		/// <param name="query">The query definition.</param>
		/// <param name="association">The <see cref="EntityAssociationBuilder"/> which property descriptors will be provided for.</param>
		/// <param name="parent">Parent custom type descriptor.</param>
		internal EntityAssociationBuilderDescriptor(EntityQueryBuilder query, EntityAssociationBuilder association, ICustomTypeDescriptor parent)
			: base(query, association, parent)
		{
			this.association = association;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Extended association object.
		/// </summary>
		protected internal EntityAssociationBuilder Association
		{
			get { return this.association; }
		}

		#endregion

		#region Methods

		// Get the properties from the base class, then filter out
		// the ones that do not apply to this association.

		/// <summary>
		/// Returns the properties for this instance of a component using the attribute array as a filter.
		/// </summary>
		/// <param name="attributes">An array of type <see cref="T:System.Attribute"/> that is used as a filter.</param>
		/// <returns>A <see cref="T:PropertyDescriptorCollection"/> containing the property descriptions
		/// for the specified component.</returns>
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The base collection is copied into a new one. Removing entries therefore never
			// changes the parent's collection, and the order is kept.
			PropertyDescriptorCollection baseProps = base.GetProperties(attributes);
			List<PropertyDescriptor> props = new List<PropertyDescriptor>();

			foreach (PropertyDescriptor prop in baseProps)
			{
				// Remove the attachment visibility property for associations other than to attachments.
				if (Association.TypeKind != EntityTypeKind.Attachment && prop.Name.Equals("AttachmentVisibility", StringComparison.OrdinalIgnoreCase))
					continue;

				// Keep the property
				props.Add(prop);
			}

			return new PropertyDescriptorCollection(props.ToArray());
		}

		#endregion
	}
}
