using System;
using System.Collections.Generic;
using System.ComponentModel;

using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define a property of a data entity that refers
    /// to one or more related entities.
    /// </summary>
    public sealed class EntityAssociationBuilder : EntityMemberBuilder
    {
        /// <summary>
        /// IsMany is stored only on the builder and not on the attribute.
        /// </summary>
        private bool isMany;
        /// <summary>
        /// This field holds the same object as the base attribute, typed as the association
        /// subclass.
        /// </summary>
        private EntityAssociationAttribute attribute;

        internal EntityAssociationBuilder(
			EntityTypeBuilder declaringType,
			string name,
			bool isMany,
			EntityAssociationAttribute attribute
            )
            : base(declaringType, name, attribute)
        {
            this.isMany = isMany;
            this.attribute = attribute;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property is single-valued or multi-valued.
        /// </summary>
        [Browsable(false)]
        public bool IsMany
        {
            get { return isMany; }
            set { isMany = value; }
        }

		/// <summary>
		/// Gets or sets a list of names of the properties of the current entity whose values are used to
        /// look up related entities.
		/// </summary>
		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.MembersWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmAssociationKeyMembersDisplayName")]
        public string KeyMembers
        {
            get { return attribute.KeyMembers; }
            set { attribute.KeyMembers = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current instance of this class represents
        /// the foreign key association of the destination entity.
        /// </summary>
        [Browsable(false)]
        public bool IsForeignKey
        {
            get { return attribute.IsForeignKey; }
            set { attribute.IsForeignKey = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the name of the query method of the data context
        /// associated with the current property.
        /// </summary>
        [Browsable(false)]
        public string RelatedEntityQuery
        {
            get { return attribute.RelatedQuery; }
            set { attribute.RelatedQuery = value; }
        }

        /// <summary>
        /// Gets or sets a list of names of the properties of the related entities whose values are
        /// used to look up related entities.
        /// </summary>
		[Editor("SelleZo.Sequence.Design.Web.UI.Editors.RelatedMembersWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
		[BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmAssociationRelatedKeyMembersDisplayName")]
		public string RelatedKeyMembers
		{
			get { return attribute.RelatedKeyMembers; }
			set { attribute.RelatedKeyMembers = value; }
		}

        /// <summary>
        /// Gets or sets a list of names of the properties of the entities
        /// whose values are used to describe related entities.
        /// </summary>
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.MembersWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmAssociationDisplayMemberDisplayName")]
        public string DisplayMember
        {
            get { return attribute.DisplayMember; }
            set { attribute.DisplayMember = value; }
        }

        /// <summary>
        /// Gets or sets a list of names of the properties of the related entities whose values are
        /// used to describe related entities.
        /// </summary>
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.RelatedMembersWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmAssociationRelatedDisplayMemberDisplayName")]
        public string RelatedDisplayMember
        {
            get { return attribute.RelatedDisplayMember; }
            set { attribute.RelatedDisplayMember = value; }
        }

		/// <summary>
		/// Gets or sets the value that defines the kind of association.
		/// </summary>
        [DefaultValue(EntityTypeKind.List)]
		[RsCategoryEx("CmEntityBuilderGeneralCategory")]
		public override EntityTypeKind TypeKind
		{
			get
			{
                // While the kind has not been specified, the getter reports List even though the
                // stored value may differ, matching the DefaultValue above.
                if (attribute.TypeKindSpecified)
                    return base.TypeKind;
                else
                    return EntityTypeKind.List;
            }
			// Setting the kind goes through the base setter, which is expected to mark it as
			// specified so the getter then returns the stored value.
			set { base.TypeKind = value; }
		}

        /// <summary>
        /// Gets or sets a string that specifies whether the current property will be
        /// visible in designer attached mode.
        /// </summary>
        [BasicUIBrowsable(false)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmAssociationAttachmentVisibilityDisplayName")]
        public EntityVisibilityKind AttachmentVisibility
        {
            get { return attribute.AttachmentVisibility; }
            set { attribute.AttachmentVisibility = value; }
        }

        internal EntityAssociationAttribute Attribute
        {
            get { return attribute; }
        }
    }
}
