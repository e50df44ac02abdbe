using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Base for member attributes; it tracks whether TypeKind was set so that an explicit choice of
    /// the enum's default value can be told apart from no choice.
    /// </summary>
    public abstract class EntityMemberAttribute : Attribute
    {
        private string displayName;
        private EntityTypeKind typeKind;
        private bool typeKindSpecified;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMemberAttribute"/> class.
        /// </summary>
        protected EntityMemberAttribute()
        {
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }

        /// <summary>
        /// Gets or sets the type kind.
        /// </summary>
        /// <value>The type kind.</value>
        public EntityTypeKind TypeKind
        {
            get { return this.typeKind; }
            set
            {
                // The flag below is the only record of an explicit assignment; setting the field
                // directly would bypass it.
                this.typeKind = value;
                // Once true it is never reset, even when the value assigned equals the default.
                this.typeKindSpecified = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="TypeKind"/> property has explicitly been set.
        /// </summary>
        /// <value><c>true</c> if type kind was specified; otherwise, <c>false</c>.</value>
        internal bool TypeKindSpecified
        {
            get { return this.typeKindSpecified; }
        }
    }
}
