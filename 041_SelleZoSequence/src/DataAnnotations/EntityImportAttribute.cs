using System;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents the alias to the specified namespace in order to specify SmartObject(s) from different namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class EntityImportAttribute : Attribute
    {
        /// <summary>
        /// Several of these may sit on one class, so each instance carries one alias and namespace
        /// pair.
        /// </summary>
        private string ns;
        private string alias;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityImportAttribute"/> class.
        /// </summary>
        public EntityImportAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityImportAttribute"/> class with specified alias and namespace.
        /// </summary>
        /// <param name="ns">The namespace.</param>
        public EntityImportAttribute(string ns)
            : this(null, ns)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityImportAttribute"/> class with specified alias and namespace.
        /// </summary>
        /// <param name="alias">The alias.</param>
        /// <param name="ns">The namespace.</param>
        public EntityImportAttribute(string alias, string ns)
        {
            // Alias may be null when the single-argument constructor is used, which passes null
            // here; readers must allow an import without an alias.
            this.alias = alias;
            this.ns = ns;
        }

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
        /// Gets or sets the alias.
        /// </summary>
        /// <value>The alias.</value>
        public string Alias
        {
            get { return this.alias; }
            set { this.alias = value; }
        }
    }
}
