using System.Linq;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Dynamic.Data
{
    /// <summary>
    /// Runs the method of a <see cref="MethodDataSourceDefinition"/> and gives its result as an
    /// <see cref="IMethodDataReader"/>. The context's expression parameters bind the method inputs
    /// and the expressions read over the result.
    /// </summary>
    internal sealed class MethodDataSourceExecutor : IDataSourceExecutor
    {
        private readonly MethodDataSourceDefinition definition;

        internal MethodDataSourceExecutor(MethodDataSourceDefinition definition)
        {
            this.definition = definition;
        }

        public object Execute()
        {
            return Execute(new DataSourceExecutionContext());
        }

        public object Execute(DataSourceExecutionContext context)
        {
            object[] args = context.ExpressionParameters.ToArray();
            MethodInstance instance = definition.Method.CreateInstance(new MethodInvocationOptions(args));
            return new MethodBinder(definition, instance, RuntimeExpression.Create(args)).CreateReader();
        }
    }
}
