namespace SelleZo.Sequence.Flowtime.Services.ComponentModel
{
    using System;

    using SelleZo.Sequence.Flowtime.Services.Utility;

    /// <summary>
    /// Specifies a human readable label for a service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceNameAttribute : Attribute
    {
        /// <summary>
        /// Backing field for the <see cref="Name"/> property.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceNameAttribute"/> class.
        /// </summary>
        /// <param name="name">The label.</param>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is <c>null</c> or empty.</exception>
        public ServiceNameAttribute(string name)
        {
            // Null or empty names are rejected when the attribute is constructed, so Name is never
            // null or empty.
            Guard.ArgumentNotNullOrEmpty("name", name);

            this.name = name;
        }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        /// <value>The name of the service.</value>
        public string Name
        {
            get
            {
                return this.name;
            }
        }
    }
}
