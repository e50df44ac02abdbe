/*
 * Caches compiled lambda delegates by the shape of each expression rather than by its constant
 * values. A visitor walks each lambda and replaces every constant with a typed lookup into a
 * List<object>, which is passed as an extra trailing parameter. The same walk folds node kinds,
 * types and members into a hash. The rewritten lambda and its hash form the cache key, so lambdas
 * that differ only in constants are compiled once, while each call's extracted values travel
 * beside the shared delegate in a CompiledExpression.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Linq.Expressions
{
    /// <summary>
    /// Each instance holds its own cache and lock, so compiled delegates are shared only among
    /// callers of the same instance.
    /// </summary>
    internal sealed class CompiledExpressionCache
    {
        /// <summary>
        /// Fills the dispatch table by generic arity: GetOrAdd&lt;TResult&gt; has one type argument
        /// and lands at index 0, and GetOrAdd&lt;T1, T2, T3, T4, TResult&gt; has five and lands at
        /// index 4. The IsGenericMethodDefinition filter keeps the non-generic overload out.
        /// </summary>
        static CompiledExpressionCache()
        {
            typeof(CompiledExpressionCache).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(m => m.Name == "GetOrAdd" && m.IsGenericMethodDefinition).ToList()
                .ForEach(m => getOrAddMethods[m.GetGenericArguments().Length - 1] = m);
        }

        /// <summary>
        /// Five slots, one per generic overload; this field initializer runs before the static
        /// constructor body fills it.
        /// </summary>
        private static readonly MethodInfo[] getOrAddMethods = new MethodInfo[5];

        /// <summary>
        /// Maps rewritten lambdas to their compiled delegates; it is constructed with 1000 as its
        /// bound.
        /// </summary>
        private LruCache<CompiledExpressionCacheKey, Delegate> cache = new LruCache<CompiledExpressionCacheKey, Delegate>(1000);
        /// <summary>
        /// Serialises compile-and-insert so that concurrent misses on one key compile it only once.
        /// </summary>
        private object cacheLockObject = new object();

        internal CompiledExpressionCache()
        {
        }

        /// <summary>
        /// Picks the generic overload from the delegate's type arguments. For example, a
        /// Func&lt;int, string&gt; lambda yields [int, string], length 2, index 1, so
        /// GetOrAdd&lt;int, string&gt; runs. Only delegate types with one to five generic arguments
        /// have a slot.
        /// </summary>
        internal Delegate GetOrAdd(LambdaExpression expression)
        {
            var genericArguments = expression.Type.GetGenericArguments();
            return (Delegate)getOrAddMethods[genericArguments.Length - 1].MakeGenericMethod(genericArguments)
                            .Invoke(this, new object[] { expression });
        }

        /// <summary>
        /// Each typed overload pairs the lambda with a CompiledExpressionFunc delegate type of
        /// matching arity. It returns a Func bound to the Invoke of a CompiledExpression that
        /// carries this call's constants.
        /// </summary>
        internal Func<TResult> GetOrAdd<TResult>(Expression<Func<TResult>> expression)
        {
            return CreateCompiledExpression(expression, typeof(CompiledExpressionFunc<TResult>)).Invoke<TResult>;
        }

        internal Func<T1, TResult> GetOrAdd<T1, TResult>(Expression<Func<T1, TResult>> expression)
        {
            return CreateCompiledExpression(expression, typeof(CompiledExpressionFunc<T1, TResult>)).Invoke<T1, TResult>;
        }

        internal Func<T1, T2, TResult> GetOrAdd<T1, T2, TResult>(Expression<Func<T1, T2, TResult>> expression)
        {
            return CreateCompiledExpression(expression, typeof(CompiledExpressionFunc<T1, T2, TResult>)).Invoke<T1, T2, TResult>;
        }

        internal Func<T1, T2, T3, TResult> GetOrAdd<T1, T2, T3, TResult>(Expression<Func<T1, T2, T3, TResult>> expression)
        {
            return CreateCompiledExpression(expression, typeof(CompiledExpressionFunc<T1, T2, T3, TResult>)).Invoke<T1, T2, T3, TResult>;
        }

        internal Func<T1, T2, T3, T4, TResult> GetOrAdd<T1, T2, T3, T4, TResult>(Expression<Func<T1, T2, T3, T4, TResult>> expression)
        {
            return CreateCompiledExpression(expression, typeof(CompiledExpressionFunc<T1, T2, T3, T4, TResult>)).Invoke<T1, T2, T3, T4, TResult>;
        }

        /// <summary>
        /// Builds the key first, because doing so also yields the constant values. A hit reuses a
        /// delegate compiled for an earlier lambda of the same shape; a miss compiles the rewritten
        /// lambda, not the original.
        /// </summary>
        private CompiledExpression CreateCompiledExpression(LambdaExpression expression, Type delegateType)
        {
            Delegate result;
            List<object> parameters;
            var key = CompiledExpressionCacheKey.CreateCacheKey(delegateType, expression, out parameters);

            // The unlocked lookup serves hits, and the recheck under the lock stops two threads
            // that both missed from compiling the same key twice.
            if (!this.cache.TryGetValue(key, out result))
            {
                lock (this.cacheLockObject)
                {
                    // check again in case it was added meanwhile
                    if (!this.cache.TryGetValue(key, out result))
                    {
                        result = key.Lambda.Compile();
                        this.cache.Add(key, result);
                    }
                }
            }

            // A fresh wrapper is built on each call: the delegate may be shared, but the parameter
            // list belongs to this expression.
            return new CompiledExpression(result, parameters);
        }
        
        /// <summary>
        /// Two keys are equal when their hashes match and ExpressionComparer finds the rewritten
        /// lambdas equal; constants survive in the tree only as list positions and types.
        /// </summary>
        private class CompiledExpressionCacheKey : IEquatable<CompiledExpressionCacheKey>
        {
            private readonly int hashCode;
            private readonly LambdaExpression lambda;

            private CompiledExpressionCacheKey(LambdaExpression expression, int hashCode)
            {
                this.lambda = expression;
                this.hashCode = hashCode;
            }

            internal LambdaExpression Lambda => lambda;

            public override bool Equals(object obj)
            {
                if (!(obj is CompiledExpressionCacheKey))
                {
                    return false;
                }
                
                return this.Equals((CompiledExpressionCacheKey)obj);
            }

            public bool Equals(CompiledExpressionCacheKey other)
            {
                // The cheap hash comparison runs first, so ExpressionComparer only runs for keys
                // that collide on hash.
                return this.hashCode == other.hashCode && ExpressionComparer.AreEqual(this.lambda, other.lambda);

            }

            public override int GetHashCode()
            {
                return this.hashCode;
            }

            public override string ToString()
            {
                return this.hashCode.ToString() + "," + this.lambda.ToString();
            }

            /// <summary>
            /// Rewrites the lambda and computes its hash in one pass; parameters receives the
            /// constants in visiting order.
            /// </summary>
            internal static CompiledExpressionCacheKey CreateCacheKey(Type delegateType, LambdaExpression expression, out List<object> parameters)
            {
                int hashCode;
                expression = CompiledExpressionCacheKeyVisitor.Visit(delegateType, expression, out hashCode, out parameters);
                return new CompiledExpressionCacheKey(expression, hashCode);
            }

            private class CompiledExpressionCacheKeyVisitor : ExpressionVisitor
            {
                /// <summary>
                /// A single static instance, so every rewritten lambda refers to the same __cp
                /// parameter object.
                /// </summary>
                private static readonly ParameterExpression constantParameters = Expression.Parameter(typeof(List<object>), "__cp");
                private static readonly MethodInfo constantParametersGetItemMethod = typeof(List<object>).GetMethod("get_Item");

                private List<object> constantValues = new List<object>();
                private HashCodeCombiner hashCodeCombiner = new HashCodeCombiner();

                private CompiledExpressionCacheKeyVisitor()
                {
                }

                /// <summary>
                /// Copies the original parameters before visiting, then appends __cp last, so the
                /// compiled delegate takes the lambda's own arguments followed by the constants
                /// list. When delegateType is null, the delegate type is inferred from the
                /// parameters and body.
                /// </summary>
                internal static LambdaExpression Visit(Type delegateType, LambdaExpression expression, out int hashCode, out List<object> parameters)
                {
                    parameters = new List<object>();
                    var param = new List<ParameterExpression>(expression.Parameters);
                    var visitor = new CompiledExpressionCacheKeyVisitor();

                    expression = (LambdaExpression)visitor.Visit(expression);
                    hashCode = visitor.hashCodeCombiner.CombinedHash32;
                    parameters = visitor.constantValues;

                    param.Add(constantParameters);

                    if (delegateType != null)
                    {
                        return Expression.Lambda(delegateType, expression.Body, param.ToArray());
                    }

                    return Expression.Lambda(expression.Body, param.ToArray());
                }

                /// <summary>
                /// Hashes after the base visit, so children are hashed before parents. A constant
                /// therefore contributes the kind of its replacement Convert node together with the
                /// constant's own type.
                /// </summary>
                protected override Expression Visit(Expression exp)
                {
                    exp = base.Visit(exp);

                    if (exp != null)
                    {
                        this.hashCodeCombiner.AddInt((int)exp.NodeType);
                        this.hashCodeCombiner.AddObject(exp.Type);
                    }

                    return exp;
                }

                /// <summary>
                /// b.Method is null for operators without a user-defined method, so hashing it
                /// separates user-defined operators from built-in ones that share node kind and
                /// type.
                /// </summary>
                protected override Expression VisitBinary(BinaryExpression b)
                {
                    this.hashCodeCombiner.AddObject(b.Method);

                    return base.VisitBinary(b);
                }

                /// <summary>
                /// For example, x =&gt; x + 5 and x =&gt; x + 7 both become x =&gt; x +
                /// (int)__cp[0] with the same hash and share one delegate, while their parameters
                /// hold [5] or [7]. The position is hashed explicitly because the new index
                /// constant is never visited.
                /// </summary>
                protected override Expression VisitConstant(ConstantExpression c)
                {
                    var index = this.constantValues.Count;

                    this.constantValues.Add(c.Value);
                    this.hashCodeCombiner.AddObject(constantParametersGetItemMethod);
                    this.hashCodeCombiner.AddInt(index);

                    // The Convert casts the list's object back to the constant's static type, so
                    // the surrounding nodes keep their types.
                    return Expression.Convert(Expression.Call(constantParameters, constantParametersGetItemMethod, Expression.Constant(index++)), c.Type);
                }

                /// <summary>
                /// Hashing member identity keeps x.A and x.B, which have the same node kind and
                /// possibly the same type, from hashing alike.
                /// </summary>
                protected override Expression VisitMemberAccess(MemberExpression m)
                {
                    this.hashCodeCombiner.AddObject(m.Member);

                    return base.VisitMemberAccess(m);
                }

                protected override Expression VisitMethodCall(MethodCallExpression m)
                {
                    this.hashCodeCombiner.AddObject(m.Method);

                    return base.VisitMethodCall(m);
                }

                /// <summary>
                /// The tested type is hashed because x is string and x is int differ only in
                /// TypeOperand.
                /// </summary>
                protected override Expression VisitTypeIs(TypeBinaryExpression b)
                {
                    this.hashCodeCombiner.AddObject(b.TypeOperand);

                    return base.VisitTypeIs(b);
                }

                protected override Expression VisitUnary(UnaryExpression u)
                {
                    this.hashCodeCombiner.AddObject(u.Method);

                    return base.VisitUnary(u);
                }
            }
        }
    }
}
