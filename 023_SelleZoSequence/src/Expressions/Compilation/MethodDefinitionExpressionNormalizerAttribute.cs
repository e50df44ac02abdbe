/*
 * Normalizes expressions that refer to a dynamic method's return value or its In and Out
 * parameters. It looks up the MethodDefinition in scope for the expression and gets the compiled
 * method for the 'CompiledMethodArguments' found in scope. It records the definition against the
 * expression and registers a well known type filter built from the provider's proxy factory
 * reflector. It then either hands off to a normalizer attribute on the return value or on the
 * matching parameter, or casts the expression to the declared return or parameter type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Linq.Expressions;
using System.Reflection;

using SelleZo.Sequence;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// MethodDefinitionExpressionNormalizerAttribute.
    /// </summary>
    internal sealed class MethodDefinitionExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        internal MethodDefinitionExpressionNormalizerAttribute()
        {

        }
        /// <summary>
        /// Normalizes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override Expression Normalize(Expression expression, ExpressionParseContext context)
        {
            // Without a runtime expression, the expression is returned untouched.
            if (context.RuntimeExpr != null)
            {
                MethodDefinition methodDefinition = context.Scope.Find(expression, typeof(MethodDefinition)) as MethodDefinition;
                CompiledMethod cm = null;

                if (methodDefinition != null)
                {
                    // When no argument array is stored in scope, arguments is null.
                    object[] arguments = context.Scope.Find(expression, "CompiledMethodArguments") as object[];
                    cm = methodDefinition.GetCompiledMethod(arguments);
                }

                if (methodDefinition != null)
                {
                    context.Scope.Add(expression, typeof(MethodDefinition), methodDefinition);
                    IDynamicProxyFactory factory = methodDefinition.Context.Provider.GetService<IDynamicProxyRuntime>().CreateFactory(methodDefinition.ProviderName, methodDefinition.FactoryName);
                    // Every call that finds a definition adds another filter, so normalizing
                    // several expressions adds several filters.
                    context.WellKnownTypeFilters.Add(new MethodDefinitionWellKnownTypeFilter(factory.Reflector));

                    // Checking the properties
                    MemberExpression me = expression as MemberExpression;

                    // A member named ReturnValue is cast to the compiled method's return type; a
                    // void method leaves it unchanged. A normalizer attribute on the return
                    // parameter takes precedence. Unlike the parameter branch, the cast is added
                    // even when the types already match.
                    if (me != null && me.Member.Name == "ReturnValue")
                    {
                        if (cm.Method.ReturnType != typeof(void))
                        {
                            ExpressionNormalizerAttribute attr = AttributeUtil.GetAttribute<ExpressionNormalizerAttribute>(cm.Method.ReturnParameter);

                            if (attr != null)
                            {
                                return attr.Normalize(expression, context);
                            }

                            Type setType = cm.Method.ReturnType;

                            return Expression.Convert(expression, setType);
                        }
                    }
                    else
                    {
                        // Any other expression is tried as an In or Out parameter access. When
                        // none matches, it is returned unchanged.
                        ParameterInfo pi = this.GetInOutParameter(cm, expression);

                        if (pi != null)
                        {
                            ExpressionNormalizerAttribute attr = AttributeUtil.GetAttribute<ExpressionNormalizerAttribute>(pi);

                            if (attr != null)
                            {
                                return attr.Normalize(expression, context);
                            }

                            // ref and out parameters report a by-ref type, which GetParameterType
                            // unwraps. For example, an out int parameter gives Int32, and no cast
                            // is added if the expression is already Int32.
                            Type setType = GetParameterType(pi);

                            if (setType != expression.Type)
                            {
                                return Expression.Convert(expression, setType);
                            }
                        }
                    }
                }
            }

            return expression;
        }

        /// <summary>
        /// Climbs from a ReturnValue member, or from a call on a member such as In, to the member
        /// holding the method and returns the type of that member's owner. Returns null when the
        /// shape does not match.
        /// </summary>
        private Type GetMethodDeclaringType(Expression expression)
        {
            Type methodDeclaringType = null;

            Expression exp = null;
            MemberExpression me = expression as MemberExpression;

            if ((me != null) && (me.Member.Name == "ReturnValue"))
            {
                exp = me.Expression;
            }
            else
            {
                MethodCallExpression mce = expression as MethodCallExpression;

                if (mce != null)
                {
                    MemberExpression omce = mce.Object as MemberExpression;

                    if (omce != null)
                    {
                        exp = omce.Expression;
                    }
                }
            }

            if ((me = exp as MemberExpression) != null)
            {
                methodDeclaringType = me.Expression.Type;
            }

            return methodDeclaringType;
        }

        private ParameterInfo GetInOutParameter(CompiledMethod method, Expression exp)
        {
            ParameterInfo pi = null;

            MethodCallExpression mce = exp as MethodCallExpression;

            // Matches only a one-argument call with a string constant argument on a
            // MethodParameterCollection method. For example, a call on x.In with "id" looks up the
            // parameter named id in InParametersInfo.
            if ((mce != null) && (mce.Method.DeclaringType == typeof(MethodParameterCollection)) && (mce.Arguments.Count == 1) && (mce.Arguments[0].NodeType == ExpressionType.Constant) && (mce.Arguments[0].Type == typeof(string)))
            {
                string memberName = (string)((ConstantExpression)mce.Arguments[0]).Value;
                MemberExpression me = mce.Object as MemberExpression;

                if (me != null)
                {
                    switch (me.Member.Name)
                    {
                        case "In":
                            pi = this.GetParameter(method, memberName, method.InParametersInfo);
                            break;
                        case "Out":
                            pi = this.GetParameter(method, memberName, method.OutParametersInfo);
                            break;
                        // OutHeader, and any other member name, yields no parameter, so the caller
                        // leaves the expression unchanged.
                        case "OutHeader":
                            break;
                        default:
                            break;
                    }
                }
            }

            return pi;
        }

        private ParameterInfo GetParameter(CompiledMethod method, string parameterName, IEnumerable<ParameterInfo> parameters)
        {
            // An exact-case match is tried first, then a case-insensitive one. For example, "ID"
            // finds a parameter named id only on the second pass. If both passes fail, an
            // exception is thrown.
            ParameterInfo pi = this.GetParameter(parameterName, parameters, false);

            if (pi == null)
            {
                pi = this.GetParameter(parameterName, parameters, true);
            }

            if (pi == null)
            {
                throw ThrowUtil.DynamicMethodParameterDoesNotExist(method.Method.Name);
            }

            return pi;
        }

        private ParameterInfo GetParameter(string parameterName, IEnumerable<ParameterInfo> parameters, bool ignoreCase)
        {
            // Returns the first parameter in enumeration order whose name compares equal.
            return parameters.FirstOrDefault(p => String.Compare(p.Name, parameterName, ignoreCase) == 0);
        }

        private Type GetParameterType(ParameterInfo pi)
        {
            if (pi != null)
            {
                // Returns null for a null parameter.
                return pi.ParameterType.IsByRef ? pi.ParameterType.GetElementType() : pi.ParameterType;
            }

            return null;
        }
    }
}
