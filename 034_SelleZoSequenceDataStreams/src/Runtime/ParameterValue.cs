/*
 * Pairs a Parameter with a settable runtime value, exposing the name with an "@" prefix.
 */
using SelleZo.Sequence.Expressions.Compilation;
using System.Linq.Expressions;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class ParameterValue : IExpressionNormalizer
    {
        public ParameterValue(Parameter parameter)
        {
            Parameter = parameter;
        }

        Expression IExpressionNormalizer.Normalize(Expression expression, ExpressionParseContext context)
        {
            // Wraps any expression in a read of its "Value" property. Expression.Property throws
            // if the expression's type has no such member.
            return Expression.Property(expression, "Value");
        }

        public Parameter Parameter { get; private set; }

        public string Name 
        { 
            get 
            {
                // For example, a parameter named "rate" gives "@rate".
                return "@" + Parameter.Name;
            }
        }

        public object Value { get; set; }
    }
}
