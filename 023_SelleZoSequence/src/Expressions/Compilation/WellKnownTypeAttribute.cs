using System;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// WellKnownTypeAttribute.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class WellKnownTypeAttribute : Attribute
    {
        // Fields
        private Type type;

        // Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="WellKnownTypeAttribute"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public WellKnownTypeAttribute(Type type)
        {
            // Several instances may decorate one member, each contributing one type; a null type
            // is stored as given.
            this.type = type;
        }

        // Properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type Type
        {
            get { return this.type; }
        }
    }
}
