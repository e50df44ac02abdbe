/*
 * Turns a query string into a LambdaExpression whose single parameter is bound to an EntityQuery.
 * Parse first calls CreateParseContext, which builds the parse context and hands back that
 * parameter, then parses the text and passes the body through QueryRewriter. QueryRewriter
 * replaces calls to the InvokeObjectBinaryCall helper with plain binary nodes. Caller parameters
 * are wrapped in a read-only ParametersDictionary. A normalizer attribute on its indexer getter
 * turns a lookup with a constant string key into the constant value stored under that key with an
 * "@" prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq
{
    internal sealed class EntityQueryExpressionParser
    {
        /// <summary>
        /// Only the Body of the parsed lambda is kept, and it is rewrapped over the single
        /// parameter it, so the body must use that same parameter object for the lambda to compile.
        /// </summary>
        internal static LambdaExpression Parse(string expression, Type elementType, EntityQuery queryType, IDictionary<string, object> parameters)
        {
            ParameterExpression it;

            ExpressionParseContext context = CreateParseContext(elementType, queryType, parameters, out it);

            return Expression.Lambda(
                    Rewrite(SqExpression.Object(expression).Parse(context).Body),
                    new ParameterExpression[] { it }
                );
        }

        internal static ExpressionParseContext CreateParseContext(Type elementType, EntityQuery queryType, IDictionary<string, object> parameters, out ParameterExpression it)
        {
            // Variable names are matched without regard to case, so two names differing only in
            // case count as one key.
            Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The entry is a constant expression of static type elementType, so it keeps that type
            // even when the default value is null.
            variables.Add(string.Empty, Expression.Constant(TypeUtil.GetDefaultValue(elementType), elementType));

            // A null parameters map becomes an empty dictionary inside the wrapper. The normalizer
            // below recognises this same wrapper type when it reads context.RuntimeExpr.Input.
            SqExpressionParameters expressionParameters = new SqExpressionParameters(
                    RuntimeExpression.Create(new ParametersDictionary(parameters)),
                    variables
                );

            ExpressionParseContext context = ExpressionParseContext.Create(expressionParameters);

            // The second parameter of the context is the one returned through it; Parse builds its
            // lambda over this exact object.
            it = context.Parameters[1];
            // Registers it in scope as an EntityQuery whose value is queryType.
            context.Scope.Add(it, typeof(EntityQuery), queryType);

            context.WellKnownTypes.Add(typeof(IDataRow));
            context.WellKnownTypes.Add(elementType);

            return context;
        }

        internal static Expression Rewrite(Expression expression)
        {
            return QueryRewriter.Rewrite(expression);
        }

        /// <summary>
        /// Read-only view over the caller's dictionary. Reads pass through to the stored reference,
        /// so later changes to that dictionary are visible. Every mutating member throws, and
        /// IsReadOnly reports true.
        /// </summary>
        class ParametersDictionary : IDictionary<string, object>
        {
            IDictionary<string, object> innerDictionary;

            internal ParametersDictionary(IDictionary<string, object> parameters)
            {
                this.innerDictionary = parameters ?? new Dictionary<string, object>();
            }

            #region IDictionary<string,object> Members

            public void Add(string key, object value)
            {
                throw this.OperationOnReadOnlyItem();
            }

            public bool ContainsKey(string key)
            {
                return innerDictionary.ContainsKey(key);
            }

            public ICollection<string> Keys
            {
                get { return innerDictionary.Keys; }
            }

            public bool Remove(string key)
            {
                throw this.OperationOnReadOnlyItem();
            }

            public bool TryGetValue(string key, out object value)
            {
                return innerDictionary.TryGetValue(key, out value);
            }

            public ICollection<object> Values
            {
                get { return innerDictionary.Values; }
            }

            public object this[string key]
            {
                // Ties this getter to the normalizer below, which can replace a parsed call to it
                // with a constant.
                [ParametersDictionaryExpressionNormalizerAttribute]
                get { return innerDictionary[key]; }
                set { throw this.OperationOnReadOnlyItem(); }
            }

            #endregion

            #region ICollection<KeyValuePair<string,object>> Members

            public void Add(KeyValuePair<string, object> item)
            {
                throw this.OperationOnReadOnlyItem();
            }

            public void Clear()
            {
                throw this.OperationOnReadOnlyItem();
            }

            public bool Contains(KeyValuePair<string, object> item)
            {
                return innerDictionary.Contains(item);
            }

            public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
            {
                innerDictionary.CopyTo(array, arrayIndex);
            }

            public int Count
            {
                get { return innerDictionary.Count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(KeyValuePair<string, object> item)
            {
                throw this.OperationOnReadOnlyItem();
            }

            #endregion

            #region IEnumerable<KeyValuePair<string,object>> Members

            public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
            {
                return innerDictionary.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return innerDictionary.GetEnumerator();
            }

            #endregion

            /// <summary>
            /// Returns the exception rather than throwing it, so callers write throw themselves.
            /// That lets members with return values, such as Remove, compile without a return
            /// statement.
            /// </summary>
            private Exception OperationOnReadOnlyItem()
            {
                return ThrowUtil.OperationOnReadOnlyItem();
            }

            class ParametersDictionaryExpressionNormalizerAttribute : ExpressionNormalizerAttribute
            {
                /// <summary>
                /// Rewrites a call only when all of these hold: the runtime input is a
                /// ParametersDictionary, the expression is a method call, and the call has exactly
                /// one argument that is a constant string. Any other expression is returned
                /// unchanged.
                /// </summary>
                public override Expression Normalize(Expression expression, ExpressionParseContext context)
                {
                    RuntimeExpression runtimeExpression = context.RuntimeExpr;

                    if (runtimeExpression != null)
                    {
                        MethodCallExpression methodCallExpression = expression as MethodCallExpression;
                        ParametersDictionary parameters = runtimeExpression.Input as ParametersDictionary;

                        if (parameters != null
                            && methodCallExpression != null
                            && methodCallExpression.Arguments.Count == 1
                            && methodCallExpression.Arguments[0].NodeType == ExpressionType.Constant
                            && methodCallExpression.Arguments[0].Type == typeof(string))
                        {
                            string name = (string)((ConstantExpression)methodCallExpression.Arguments[0]).Value;

                            object value;

                            // The key is looked up with an "@" prefix. For example, a parsed
                            // lookup of "Id" reads the entry "@Id", using the inner dictionary's
                            // own comparer.
                            if (!String.IsNullOrEmpty(name) && parameters.TryGetValue("@" + name, out value))
                            {
                                // The constant's static type is the value's runtime type, or
                                // object when the value is null.
                                Expression constantExpression = Expression.Constant(value);

                                if (value != null)
                                {
                                    // A value that implements IExpressionNormalizer gets to
                                    // replace its own constant expression.
                                    IExpressionNormalizer normalizer = value as IExpressionNormalizer;

                                    if (normalizer != null)
                                    {
                                        return normalizer.Normalize(constantExpression, context);
                                    }
                                }

                                return constantExpression;
                            }

                            // Reached for an empty name as well as for a missing key. For example,
                            // an empty name produces the message "Unknown identifier '@'".
                            throw new InvalidOperationException(string.Format("Unknown identifier '@{0}'.", name));
                        }
                    }

                    return expression;
                }
            }
        }

        class QueryRewriter : SelleZo.Sequence.Expressions.Compilation.ExpressionVisitor
        {
            internal static Expression Rewrite(System.Linq.Expressions.Expression e)
            {
                return new QueryRewriter().Visit(e);
            }

            protected override System.Linq.Expressions.Expression VisitMethodCall(System.Linq.Expressions.MethodCallExpression m)
            {
                // Matching uses only the declaring type and the method name. The third argument
                // must be a ConstantExpression holding an ExpressionType, or the cast throws. For
                // example, InvokeObjectBinaryCall(a, b, ExpressionType.Equal) becomes
                // Expression.MakeBinary(Equal, a', b'), where a' and b' are the operands after
                // they too have been rewritten. MakeBinary throws when no operator exists for the
                // two operand types.
                if (m.Method.DeclaringType == typeof(ExpressionParserHelper) && m.Method.Name == "InvokeObjectBinaryCall")
                {
                    return Expression.MakeBinary(
                            (ExpressionType)((ConstantExpression)m.Arguments[2]).Value,
                            Visit(m.Arguments[0]),
                            Visit(m.Arguments[1])
                        );
                }

                return base.VisitMethodCall(m);
            }
        }
    }
}
