namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;

    /// <summary>
    /// Represents an Well-known type filter class that checks whether or not a method definition entity type is well known.
    /// </summary>
    internal sealed class MethodDefinitionWellKnownTypeFilter : IWellKnownTypeFilter
    {
        private SelleZo.Sequence.Dynamic.IDynamicProxyReflector reflector;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodDefinitionWellKnownTypeFilter" /> class with the specified method definition entity inspector.
        /// </summary>
        /// <param name="reflector">The method definition entity inspector.</param>
        internal MethodDefinitionWellKnownTypeFilter(SelleZo.Sequence.Dynamic.IDynamicProxyReflector reflector)
        {
            this.reflector = reflector;
        }

        /// <summary>
        /// Checks whether or not a given type is known by a method definition entity inspector.
        /// </summary>
        /// <param name="type">The type to check.</param>
        /// <returns>true if the specified type is known to the method definition entity inspector, otherwise false.</returns>
        public bool IsWellKnownType(Type type)
        {
            // Delegates entirely to the reflector; a null reflector throws here.
            return this.reflector.IsKnownType(type);
        }
    }
}
