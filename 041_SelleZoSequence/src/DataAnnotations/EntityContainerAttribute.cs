using System;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents the container for the conceptual model which includes namespace aliases (namespace(s) under which the model resides) and collection of entities (SmartObject(s)).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class EntityContainerAttribute : Attribute
    {
        /// <summary>
        /// Null when the parameterless constructor is used and Namespace is never assigned; readers
        /// must handle a missing namespace.
        /// </summary>
        private string ns;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContainerAttribute"/> class.
        /// </summary>
        public EntityContainerAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContainerAttribute"/> class with specified namespace.
        /// </summary>
        /// <param name="ns">The namespace.</param>
        public EntityContainerAttribute(string ns)
        {
            // The value is stored as given, with no check for null or empty text.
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
    }
}
