using System;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic.Data
{
    /// <summary>
    /// Represents a method data source.
    /// </summary>
    [Serializable]
    public sealed class MethodDataSourceDefinition : DataSourceDefinition
    {
        /// <summary>
        /// Held in a static delegate so each GetOrCreate call reuses it rather than allocating a
        /// new one.
        /// </summary>
        private static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;

        /// <exclude/>
        public MethodDataSourceDefinition()
        {
        }

        /// <summary>
        /// Gets the method execution definition.
        /// </summary>
        public MethodDefinition Method => GetOrCreate("Method", methodCreator);

        /// <summary>
        /// Gets or sets the internal data source expression.
        /// </summary>
        public string InternalDataSource
        {
            get => Get<string>("InternalDataSource");
            set => Set("InternalDataSource", value);
        }

        /// <summary>
        /// Creates an instance of <see cref="IDataSourceExecutor"/>.
        /// </summary>
        public override IDataSourceExecutor GetExecutor() => new MethodDataSourceExecutor(this);

        /// <summary>
        /// Parameters default to In, since a data source only reads values from the call.
        /// </summary>
        private static MethodDefinition CreateMethodDefinition() => new MethodDefinition { ParameterDirection = ParameterDirection.In };
    }
}
