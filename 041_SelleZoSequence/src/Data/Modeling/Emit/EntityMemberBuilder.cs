using System.ComponentModel;

using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define a property of an entity.
    /// </summary>
    public abstract class EntityMemberBuilder : IEntityModelBuilderElement
    {
        /// <summary>
        /// The derived builder passes its own attribute subclass here, and both references point to
        /// the same object, so writes through either are seen by the other.
        /// </summary>
        private EntityMemberAttribute attribute;
        private EntityTypeBuilder declaringType;
        private string name;
        private object state;
        private int position;

        protected EntityMemberBuilder(EntityTypeBuilder declaringType, string name, EntityMemberAttribute attribute)
        {
            this.declaringType = declaringType;
            this.name = name;
            this.attribute = attribute;
        }

        /// <summary>
        /// Gets the <see cref="EntityTypeBuilder"/> that declares this builder element.
        /// </summary>
        [Browsable(false)]
        [IgnoreValidation]
        public EntityTypeBuilder DeclaringType
        {
            get { return declaringType; }
        }

        /// <summary>
        /// Gets or sets the name of the builder element.
        /// </summary>
        [Browsable(false)]
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the display name for the builder element.
        /// </summary>
        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmMemberDisplayNameDisplayName")]
		public string DisplayName
		{
			get
            {
                // An empty display name, not only a null one, falls back to Name, so the getter
                // never returns "" while Name is set.
                string displayName = attribute.DisplayName;
                if (string.IsNullOrEmpty(displayName))
                {
                    return Name;
                }
                return displayName;
            }
			// Writes go straight to the attribute; assigning null or "" makes the getter fall back
			// to Name again.
			set { attribute.DisplayName = value; }
		}

        /// <summary>
        /// Gets or sets the <see cref="EntityTypeKind"/>
        /// that defines the kind of property this member represents.
        /// </summary>
        [Browsable(false)]
        public virtual EntityTypeKind TypeKind
		{
            get { return attribute.TypeKind; }
            set { attribute.TypeKind = value; }
		}

        /// <summary>
        /// Gets or sets an object that contains state information for the runtime.
        /// </summary>
        [Browsable(false)]
        [IgnoreValidation]
        public object State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Gets or sets a value that designates the ordinal position of a property
        /// among all properties of a data entity.
        /// </summary>
        internal int Position
        {
            get { return position; }
            set { position = value; }
        }

        #region IEntityModelBuilderElement Implementation

        /// <summary>
        /// Members report their declaring entity as parent, which links them into the element tree.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return DeclaringType; }
        }

        #endregion
    }
}
