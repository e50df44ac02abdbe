using System;

namespace SelleZo.Sequence.DataAnnotations
{
    /// <summary>
    /// Represents the type which implements the <see cref="SelleZo.Sequence.Data.Modeling.IModelContext"/> interface.
    /// </summary>
    /// <remarks>
    /// Using this attribute you are able to specify the alias of the SmartObject name through the naming convention or directly define it directly on the attribute.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class EntityContextAttribute : Attribute
    {
        /// <summary>
        /// Both values stay null unless set by name in the attribute usage, because the only
        /// constructor takes no arguments.
        /// </summary>
        private string name;
        private string ns;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContextAttribute"/> class.
        /// </summary>
        public EntityContextAttribute()
        {
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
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
