/*
 * Carries a method's return value together with its return ParameterInfo, so that when
 * ds.ReturnValue is evaluated with this wrapper as data source, the nested normalizer can reshape
 * that expression using the parameter's own attributes or declared type.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic.Data
{
    internal sealed class MethodDataReturnValueWrapper : IDataSourceExpressionNormalizerHelper
    {
        private MethodDefinition method;
        private object returnValue;
        private ParameterInfo parameterInfo;

        internal MethodDataReturnValueWrapper(MethodDefinition method, ParameterInfo parameterInfo, object returnValue)
        {
            Guard.ArgumentNotNull(nameof(method), method);
            Guard.ArgumentNotNull(nameof(parameterInfo), parameterInfo);

            this.method = method;
            this.returnValue = returnValue;
            this.parameterInfo = parameterInfo;
        }

        [MethodReturnValueExpressionNormalizer]
        public object ReturnValue => returnValue;

        internal ParameterInfo ParameterInfo => parameterInfo;

        MethodDefinition IDataSourceExpressionNormalizerHelper.Method => method;

        private class MethodReturnValueExpressionNormalizerAttribute : ExpressionNormalizerAttribute
        {
            public override Expression Normalize(Expression expression, ExpressionParseContext context)
            {
                RuntimeExpression rt = context.RuntimeExpr;

                if (rt != null)
                {
                    // The wrapper is taken from the runtime expression's current data source, so
                    // it has to be set as data source before the expression is parsed, as
                    // MethodBinder does.
                    MethodDataReturnValueWrapper source = rt.DataSource as MethodDataReturnValueWrapper;
                    ParameterInfo pi = source.ParameterInfo;

                    // Each normalizer on the return parameter is applied in turn to the previous
                    // result.
                    if (pi.IsDefined(typeof(ExpressionNormalizerAttribute), true))
                    {
                        foreach (ExpressionNormalizerAttribute normalizer in AttributeUtil.GetCustomAttributes<ExpressionNormalizerAttribute>(pi, true))
                        {
                            expression = normalizer.Normalize(expression, context);
                        }
                    }
                    else
                    {
                        // Without normalizers, the object-typed expression is converted to the
                        // declared return type, for example to int for a method returning int.
                        if (expression.Type != pi.ParameterType)
                        {
                            expression = Expression.Convert(expression, pi.ParameterType);
                        }
                    }
                }

                return expression;
            }
        }
    }
}
