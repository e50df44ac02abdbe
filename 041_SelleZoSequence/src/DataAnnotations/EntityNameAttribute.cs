using System;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents a fully qualified name for an entity or an entity property.
    /// </summary>
    /// <remarks>
    /// This attribute is used only for entities which do not support the naming conventions.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EntityNameAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Both parts stay null under the parameterless constructor unless set by name, so readers
        /// cannot assume a full name is present.
        /// </summary>
        private string ns;
        private string localName;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityNameAttribute"/> class.
        /// </summary>
        public EntityNameAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityNameAttribute"/> class with specified namespace and local name.
        /// </summary>
        /// <param name="ns">The namespace.</param>
        /// <param name="localName">The local name.</param>
        public EntityNameAttribute(string ns, string localName)
        {
            // Neither part is checked for null or empty text.
            this.ns = ns;
            this.localName = localName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the namespace.
        /// </summary>
        /// <value>The namespace.</value>
        public string Namespace
        {
            get { return this.ns; }
            set { this.ns = value; }
        }

        /// <summary>
        /// Gets or sets the local name.
        /// </summary>
        /// <value>The local name.</value>
        public string LocalName
        {
            get { return this.localName; }
            set { this.localName = value; }
        }

        #endregion
    }
}
