using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Unlike the other attributes here, this one can go on methods as well as properties, at most
    /// once per member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public class EntityDataSourceAttribute : Attribute
    {
        #region Fields

        private string alias;
        /// <summary>
        /// Left at the first member of EntityDataSourceTypeKind when not assigned.
        /// </summary>
        private EntityDataSourceTypeKind typeKind;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDataSourceAttribute"/> class.
        /// </summary>
        public EntityDataSourceAttribute()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>The alias.</value>
        public string Alias
        {
            get { return this.alias; }
            set { this.alias = value; }
        }

        /// <summary>
        /// Gets or sets the type kind.
        /// </summary>
        /// <value>The type kind.</value>
        public EntityDataSourceTypeKind TypeKind
        {
            get { return this.typeKind; }
            set { this.typeKind = value; }
        }

        #endregion
    }
}
