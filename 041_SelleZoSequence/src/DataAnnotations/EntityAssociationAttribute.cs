using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    ///  Represents a persistent association between two types of entities
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class EntityAssociationAttribute : EntityMemberAttribute
    {
        #region Fields

        /// <summary>
        /// Only association names and key lists are held here; the shown code never splits or
        /// checks the comma-separated lists, so their format is left to whatever reads this
        /// attribute.
        /// </summary>
        private string associationName;
        private string keyMembers;
        private bool isForeignKey;
        private string relatedQuery;
        private string relatedKeyMembers;
        private string displayMember;
        private string relatedDisplayMember;
        /// <summary>
        /// Defaults to the first member of EntityVisibilityKind when not set, since the field is
        /// never initialised.
        /// </summary>
        private EntityVisibilityKind attachmentVisibility;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityAssociationAttribute"/> class.
        /// </summary>
        public EntityAssociationAttribute()
        {
            // Assigning through the TypeKind setter also marks the kind as specified, so every
            // association reports an explicit List kind even when the user writes nothing.
            this.TypeKind = EntityTypeKind.List;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the association on the entity.
        /// </summary>
        /// <value>The name of the association.</value>
        public string AssociationName
        {
            get { return this.associationName; }
            set { this.associationName = value; }
        }

        /// <summary>
        /// Gets or sets the comma-separated list of key members on this entity.
        /// </summary>
        /// <value>The comma-separated list of key members for a persistent association.</value>
        public string KeyMembers
        {
            get { return this.keyMembers; }
            set { this.keyMembers = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this entity contains the foreign key members.
        /// </summary>
        /// <value><c>true</c> if this entity contains the foreign key members; otherwise, <c>false</c>.</value>
        public bool IsForeignKey
        {
            get { return this.isForeignKey; }
            set { this.isForeignKey = value; }
        }

        /// <summary>
        /// Gets or sets the related query.
        /// </summary>
        /// <value>Name of the data source (query).</value>
        public string RelatedQuery
        {
            get { return this.relatedQuery; }
            set { this.relatedQuery = value; }
        }

        /// <summary>
        /// Gets or sets the comma-separated list of key members on the related entity.
        /// </summary>
        /// <value>The comma-separated list of key members on the related entity.</value>
        public string RelatedKeyMembers
        {
            get { return this.relatedKeyMembers; }
            set { this.relatedKeyMembers = value; }
        }

        /// <summary>
        /// Gets or sets the name of the property which value is to be displayed.
        /// </summary>
        /// <value>The property name.</value>
        public string DisplayMember
        {
            get { return this.displayMember; }
            set { this.displayMember = value; }
        }

        /// <summary>
        /// Gets or sets the name of the related property which value is to be displayed.
        /// </summary>
        /// <value>The related property name.</value>
        public string RelatedDisplayMember
        {
            get { return this.relatedDisplayMember; }
            set { this.relatedDisplayMember = value; }
        }

        /// <summary>
        /// Gets or sets the visibility of current and related entities in SmartObjectQueryForm.
        /// </summary>
        /// <value>The visibility kind.</value>
        public EntityVisibilityKind AttachmentVisibility
        {
            get { return this.attachmentVisibility; }
            set { this.attachmentVisibility = value; }
        }

        #endregion
    }
}
