/*
 * Evaluates string expressions by parsing each one into a lambda bound to a RuntimeExpression,
 * compiling it and invoking the resulting delegate with that runtime. Compiled delegates are kept
 * in a per-evaluator dictionary keyed by result type and expression text; when a
 * CompiledExpressionCache is supplied, new compilations go through it. An evaluator built from
 * another one shares its runtime and its dictionary. Calls that pass a data item or parameters
 * swap them into the shared runtime for the duration of the call, restore the earlier values
 * afterwards, and compile without the dictionary. Invocation errors are traced and, unless
 * configured to rethrow, yield null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Linq.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq
{
    /// <summary>
    /// Provides a method that evaluates a Sequence expression.
    /// </summary>
    internal sealed class ExpressionEvaluator : IExpressionEvaluator
    {
        /// <summary>
        /// Runtime passed to every compiled delegate and to the parse context; it may be shared
        /// with other evaluators.
        /// </summary>
        private RuntimeExpression rt;
        /// <summary>
        /// Optional; when null, expressions are compiled directly with lambda.Compile().
        /// </summary>
        private CompiledExpressionCache compiledExpressionCache;
        /// <summary>
        /// Created lazily by EnsureFastCache, so it stays null until the first cacheable evaluation
        /// or until a copy is made.
        /// </summary>
        private IDictionary<ExpressionFastCacheKey, Delegate> fastCache;

        /// <summary>
        /// When false, an exception from invoking a compiled expression is swallowed and the call
        /// returns null.
        /// </summary>
        private bool throwOnErrorInvoking = false;

        /// <summary>
        /// Starts from a runtime created with an empty argument array.
        /// </summary>
        internal ExpressionEvaluator()
            : this(RuntimeExpression.Create(new object[0]))
        {
        }

        internal ExpressionEvaluator(RuntimeExpression rt)
        {
            this.rt = rt;
            this.throwOnErrorInvoking = false;
        }

        internal ExpressionEvaluator(ExpressionEvaluator evaluator, CompiledExpressionCache compiledExpressionCache)
            : this(evaluator, compiledExpressionCache, false)
        {
        }

        internal ExpressionEvaluator(ExpressionEvaluator evaluator, CompiledExpressionCache compiledExpressionCache, Boolean throwOnErrorInvoking)
        {
            // The source's dictionary must exist before it is copied, so that this evaluator and
            // the source hold the same instance and each sees entries the other adds.
            evaluator.EnsureFastCache();

            this.rt = evaluator.rt;
            this.fastCache = evaluator.fastCache;
            this.compiledExpressionCache = compiledExpressionCache;
            this.throwOnErrorInvoking = throwOnErrorInvoking;
        }

        #region Evaluate

        public T Evaluate<T>(string expression)
        {
            return (T)Evaluate(expression, typeof(T));
        }

        public T Evaluate<T>(string expression, object dataItem, IDictionary<string, object> parameters)
        {
            return (T)Evaluate(expression, dataItem, parameters, typeof(T));
        }

        /// <summary>
        /// A void result type is passed on to the parser, as with a null type in the private
        /// overload.
        /// </summary>
        public object Evaluate(string expression)
        {
            return Evaluate(expression, typeof(void));
        }

        public object Evaluate(string expression, Type resultType)
        {
            Guard.ArgumentNotNullOrEmpty("expression", expression);

            return this.Evaluate(expression, resultType, true);
        }

        public object Evaluate(string expression, object dataItem, IDictionary<string, object> parameters)
        {
            return Evaluate(expression, dataItem, parameters, typeof(void));
        }

        public object Evaluate(string expression, object dataItem, IDictionary<string, object> parameters, Type resultType)
        {
            Guard.ArgumentNotNullOrEmpty("expression", expression);

            object result = null;
            // With neither a data item nor parameters the runtime is left untouched, so the
            // delegate may come from the dictionary.
            if ((dataItem != null) || (parameters != null))
            {
                object oldDataSource = this.rt.DataSource;
                IDictionary<string, object> oldInput = this.rt.Input;

                if (dataItem != null)
                {
                    // The helper is closed over the item's runtime type; for example, a string
                    // item yields ExpressionEvaluatorHelper<string>.
                    IExpressionEvaluatorHelper helper = (IExpressionEvaluatorHelper)Activator.CreateInstance(
                        typeof(ExpressionEvaluatorHelper<>).MakeGenericType(new Type[] { dataItem.GetType() }));
                    helper.DataItem = dataItem;
                    this.rt.SetDataSource(helper);
                }

                if (parameters != null)
                {
                    this.rt.SetInput(parameters);
                }

                try
                {
                    result = this.Evaluate(expression, resultType, false);
                }
                finally
                {
                    // Only the values that were replaced are restored, and this runs even when the
                    // evaluation throws, so the runtime never keeps the temporary data source or
                    // input.
                    if (dataItem != null)
                    {
                        this.rt.SetDataSource(oldDataSource);
                    }

                    if (parameters != null)
                    {
                        this.rt.SetInput(oldInput);
                    }
                }
            }
            else
            {
                result = this.Evaluate(expression, resultType, true);
            }

            return result;
        }

        #endregion

        #region Support ExpressionEvaluator

        /// <summary>
        /// Looks up or compiles the delegate, invokes it with the runtime and returns its result,
        /// or null when invocation fails and errors are not rethrown.
        /// </summary>
        private object Evaluate(string expression, Type resultType, bool canBeFastCached)
        {
            if (resultType == null)
            {
                resultType = typeof(void);
            }

            // Evaluate the delegate for the expression
            Delegate expressionDelegate = null;

            // If we can cache the fast delegate, use it
            if (canBeFastCached)
            {
                this.EnsureFastCache();

                // Two requests with the same text but different result types get separate entries.
                ExpressionFastCacheKey key = new ExpressionFastCacheKey(resultType, expression);

                // On a miss the new delegate is stored, so later calls with the same key skip
                // parsing and compiling.
                if (!this.fastCache.TryGetValue(key, out expressionDelegate))
                {
                    expressionDelegate = this.CreateCompiledExpression(expression, resultType);
                    this.fastCache[key] = expressionDelegate;
                }
            }
            else
            {
                // If we do cannot cache the fast delegate, compile the delegate
                expressionDelegate = this.CreateCompiledExpression(expression, resultType);
            }

            // Invoke the expression delegate
            try
            {
                return expressionDelegate.DynamicInvoke(rt);
            }
            catch (Exception e)
            {
                // DynamicInvoke wraps exceptions thrown by the delegate; unwrapping traces and
                // rethrows the expression's own exception.
                if (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }

                if (DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    DiagnosticUtility.Runtime.TraceData(TraceEventType.Error, e);
                }

                if (this.throwOnErrorInvoking)
                {
                    throw e;
                }
            }

            // Reached only after a swallowed exception.
            return null;
        }

        /// <summary>
        /// The parse context is given this evaluator's runtime, so the lambda is built against it.
        /// </summary>
        private Delegate CreateCompiledExpression(string expression, Type resultType)
        {
            var lambda = SqExpression.Object(expression).Parse(resultType,
                ExpressionParseContext.Create(new object[] { this.rt }));

            if (this.compiledExpressionCache != null)
            {
                return this.compiledExpressionCache.GetOrAdd(lambda);
            }

            return lambda.Compile();
        }

        private void EnsureFastCache()
        {
            if (fastCache == null)
            {
                fastCache = new Dictionary<ExpressionFastCacheKey, Delegate>();
            }
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Key for the fast cache; holds the result type and the expression text.
        /// </summary>
        private sealed class ExpressionFastCacheKey : IEquatable<ExpressionFastCacheKey>
        {
            private Type type;
            private string expression;

            internal ExpressionFastCacheKey(Type type, string expression)
            {
                this.type = type;
                this.expression = expression;
            }

            public override bool Equals(object obj)
            {
                return this.Equals(obj as ExpressionFastCacheKey);
            }

            public override int GetHashCode()
            {
                return type.GetHashCode() ^ expression.GetHashCode();
            }

            #region IEquatable<ExpressionFastCacheKey> Members

            public bool Equals(ExpressionFastCacheKey other)
            {
                if (other == null)
                {
                    return false;
                }

                // Text is compared ignoring case, so "A+B" and "a+b" match when their hash codes
                // also match.
                if (String.Compare(this.expression, other.expression, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }

                if (this.type != other.type)
                {
                    return false;
                }

                return true;
            }

            #endregion
        }

        #endregion
    }
}
