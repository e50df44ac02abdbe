using System;
using System.Diagnostics;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling
{
    /// <summary>
    /// Provides basic information for the custom entity defined parameters.
    /// </summary>
	[DebuggerDisplay("Name={Name}")]
	public abstract class EntityParameter
    {
        /// <summary>
        /// When implemented in a derived class, gets the entity parameter name.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// When implemented in a derived class, gets the <see cref="EntityQuery"/> entity that defines the parameter.
        /// </summary>
        public abstract EntityQuery DeclaringQuery { get; }

        /// <summary>
        /// When implemented in a derived class, gets the corresponding <see cref="ParameterInfo"/> that defines the entity parameter.
        /// </summary>
        public abstract ParameterInfo ClrParameter { get; }

        /// <summary>
        /// When overriden in a derived class, returns the type for the entity parameter.
        /// </summary>
        public abstract Type ClrType { get; }

        /// <summary>
        /// When implemented in a derived class, gets the entity parameter type kind.
        /// </summary>
        public abstract EntityTypeKind TypeKind { get; }

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether the entity parameter accepts <see langword="null" /> values.
        /// </summary>
        public abstract bool Nullable { get; }

        /// <summary>
        /// When implemented in a derived class, gets the entity parameter mask.
        /// </summary>
        public abstract EntityParameterMask Mask { get; }

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether the entity parameter is an input parameter.
        /// </summary>
        /// <remarks>
        /// The value of <see cref="ClrParameter"/> will also be evaluated.
        /// </remarks>
        public abstract bool IsIn { get; }

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether the entity parameter is an output parameter.
        /// </summary>
        /// <remarks>
        /// The value of <see cref="ClrParameter"/> will also be evaluated.
        /// </remarks>
        public abstract bool IsOut { get; }

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether the entity parameter is a return value.
        /// </summary>
        /// <remarks>
        /// The value of <see cref="ClrParameter"/> will also be evaluated.
        /// </remarks>
        public abstract bool IsReturnValue { get; }

        /// <summary>
        /// When implemented in a derived class, gets the entity parameter data source name.
        /// </summary>
        public abstract string DataSourceName { get; }

        /// <summary>
        /// When implemented in a derived class, gets the entity parameter data source expression.
        /// </summary>
        public abstract string DataSourceExpression { get; }

        /// <summary>
        /// When implemented in a derived class, gets the entity parameter query data source type.
        /// </summary>
        public abstract string DataSourceType { get; }
    }
}
