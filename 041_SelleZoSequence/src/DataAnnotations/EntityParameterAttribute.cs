using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents an input or output parameter for a SmartObject method or query in a SmartObject Service.
    /// </summary>
    public sealed class EntityParameterAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// No AttributeUsage is declared, so the defaults apply: any target, single use and
        /// inherited.
        /// </summary>
        private string displayName;
        private string dataSourceName;
        private string dataSourceExpression;
        private string dataSourceType;
        /// <summary>
        /// Mask and TypeKind have no "specified" flag, so leaving them unset looks the same as
        /// setting the enum's first member.
        /// </summary>
        private EntityParameterMask mask;
        private EntityTypeKind typeKind;
        /// <summary>
        /// Paired with nullableSpecified so that an explicit false can be told apart from an unset
        /// value.
        /// </summary>
        private bool nullable;
        private bool nullableSpecified;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityParameterAttribute"/> class.
        /// </summary>
        public EntityParameterAttribute()
        {
        }

        #endregion

        #region Properties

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
        /// Gets or sets the name of the data source.
        /// </summary>
        /// <value>The name of the data source.</value>
        public string DataSourceName
        {
            get { return this.dataSourceName; }
            set { this.dataSourceName = value; }
        }

        /// <summary>
        /// Gets or sets the data source expression.
        /// </summary>
        /// <value>The data source expression.</value>
        public string DataSourceExpression
        {
            get { return this.dataSourceExpression; }
            set { this.dataSourceExpression = value; }
        }

        /// <summary>
        /// Gets or sets the type of the input or output parameter.
        /// </summary>
        /// <value>The typeof input or output parameter.</value>
        public string DataSourceType
        {
            get { return this.dataSourceType; }
            set { this.dataSourceType = value; }
        }

        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        /// <value>The mask.</value>
        public SelleZo.Sequence.Data.Modeling.EntityParameterMask Mask
        {
            get { return this.mask; }
            set { this.mask = value; }
        }

        /// <summary>
        /// Gets or sets the type kind.
        /// </summary>
        /// <value>The type kind.</value>
        public EntityTypeKind TypeKind
        {
            get { return this.typeKind; }
            set { this.typeKind = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is nullable.
        /// </summary>
        /// <value><c>true</c> if the parameter is nullable; otherwise, <c>false</c>.</value>
        public bool Nullable
        {
            get { return this.nullable; }
            // The flag is set on every assignment, including false, and is never cleared.
            set { this.nullable = value; this.nullableSpecified = true; }
        }

        /// <summary>
        /// Gets a value indicating whether the value to <see cref="Nullable"/> property was explicitly specified.
        /// </summary>
        /// <value><c>true</c> if the value to <see cref="Nullable"/> property was explicitly specified; otherwise, <c>false</c>.</value>
        internal bool NullableSpecified
        {
            get { return this.nullableSpecified; }
        }

        #endregion
    }
}
