namespace SelleZo.Sequence.Expressions.Compilation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq.Expressions;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Represents a scope in a expression parsing process.
    /// </summary>
    /// <remarks >
    /// When a new lambda expression is about to be parsed, Push must be called to contain the parameters associated in the expression.
    /// It provides special treatment when searching for an ExpressionParseScope instance from a given key. When searching for a scope value, the key and value given is 
    /// searched inside the expression passed in the Find method. Go through all the ExpressionParseScope instances in the stack using that expression until it is found or 
    /// there is not more scopes to search in.
    /// </remarks>
    public sealed class ExpressionParseScope
    {
        //Evaluates and stores values using the Key and Expression pair.
        private Dictionary<Expression, ExpressionInfo> map;

        //Evaluates and stores values using the Key and Parameter pair.
        private Dictionary<ParameterExpression, Expression> paramMap;

        //This scope and its child scopes are associated with a method call where (probably) DataSource property is being set.
        private Expression dataSourceExpression;

        private ExpressionParseScope parent;

        internal ExpressionParseScope(ExpressionParseScope parent) : this(null, parent)
        {
        }

        internal ExpressionParseScope(Expression expression, ExpressionParseScope parent)
        {
            this.dataSourceExpression = expression;
            this.parent = parent;
        }

        internal ExpressionParseScope Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Adds a value associated to a key to an expression scope
        /// </summary>
        public void Add(Expression e, object key, object value)
        {
            Guard.ArgumentNotNull("e", e);
            Guard.ArgumentNotNull("key", key);

            if (map == null)
            {
                map = new Dictionary<Expression, ExpressionInfo>();
            }

            ExpressionInfo expressionInfo;

            if (!map.TryGetValue(e, out expressionInfo))
            {
                expressionInfo = new ExpressionInfo();
                map.Add(e, expressionInfo);
            }

            expressionInfo.Set(key, value);
        }

        /// <summary>
        /// Finds a value matching a key inside an expression.
        /// </summary>
        public object Find(Expression e, object key)
        {
            return ScopeValueFinder.Find(e, key, this);
        }

        internal void AddParameter(ParameterExpression p, Expression instance)
        {
            if (paramMap == null)
            {
                paramMap = new Dictionary<ParameterExpression, Expression>();
            }

            // Dictionary.Add throws if the same parameter is registered twice in one scope.
            paramMap.Add(p, instance);
        }

        /// <summary>
        /// Returns a value if the expression contains the key.
        /// </summary>
        private bool TryFind(Expression e, object key, out object value)
        {
            value = null;

            ExpressionInfo expressionInfo;

            // Looks only for the exact expression instance, then walks up to the parents; the
            // nearest scope wins.
            if (map != null && map.TryGetValue(e, out expressionInfo) && expressionInfo != null &&
                expressionInfo.TryGet(key, out value))
            {
                return true;
            }

            // A parent can answer for an expression registered there, even when a child scope is
            // searching.
            return (parent != null && parent.TryFind(e, key, out value));
        }

        private bool TryFindParameter(ParameterExpression p, out Expression instance)
        {
            instance = null;

            if (paramMap != null && paramMap.TryGetValue(p, out instance))
            {
                return true;
            }

            return (parent != null && parent.TryFindParameter(p, out instance));
        }

        /// <summary>
        /// A custom visitor to evaluate an expression tree.
        /// </summary>
        private class ScopeValueFinder : ExpressionVisitor
        {
            private ExpressionParseScope scope;
            private object key;
            private object value;

            private ScopeValueFinder(ExpressionParseScope scope, object key)
            {
                this.scope = scope;
                this.key = key;
            }

            internal static object Find(Expression e, object key, ExpressionParseScope scope)
            {
                ScopeValueFinder visitor = new ScopeValueFinder(scope, key);
                visitor.Visit(e);

                return visitor.value;
            }

            /// <summary>
            /// Visits the spefied expression.
            /// </summary>
            protected override Expression Visit(Expression exp)
            {
                // Stops at the first value found. An entry whose stored value is null does not
                // stop the search, so inner nodes are still visited.
                if ((this.value == null) && (exp != null))
                {
                    object scopeValue;

                    // Only when no scope holds an entry for this node does the search descend into
                    // its children.
                    if (!scope.TryFind(exp, key, out scopeValue))
                    {
                        return base.Visit(exp);
                    }

                    this.value = scopeValue;
                }

                return exp;
            }

            protected override Expression VisitParameter(ParameterExpression p)
            {
                Expression exp;

                if (scope.TryFindParameter(p, out exp))
                {
                    // A lambda parameter is resolved to the instance it was bound to, and the
                    // search continues inside that expression.
                    Visit(exp);
                }

                return base.VisitParameter(p);
            }

            /// <summary>
            /// Don't allow DataSource expression to be set from the Expression scope.
            /// </summary>
            /// <param name="m">The expression to visit</param>
            protected override Expression VisitMemberAccess(MemberExpression m)
            {
                // A DataSource member of RuntimeExpression is resolved from the expression that
                // opened the nearest data-source scope. That lookup starts in the parent of that
                // scope, so its own bindings are skipped.
                if ((m.Member.Name == "DataSource") && (m.Member.DeclaringType == typeof(RuntimeExpression)))
                {
                    ExpressionParseScope parentDataSourceScope = GetDataSourceExpressionScope(this.scope);

                    if ((parentDataSourceScope != null) && (parentDataSourceScope.parent != null))
                    {
                        this.value = ScopeValueFinder.Find(parentDataSourceScope.dataSourceExpression, this.key, parentDataSourceScope.parent);
                    }

                    if (this.value != null)
                    {
                        //Stop the inner expression search
                        return m;
                    }
                }

                return base.VisitMemberAccess(m);
            }

            /// <summary>
            /// Returns the nearest scope, starting at s, that has a data-source expression, or
            /// null.
            /// </summary>
            private static ExpressionParseScope GetDataSourceExpressionScope(ExpressionParseScope s)
            {
                if (s != null)
                {
                    if (s.dataSourceExpression != null)
                    {
                        return s;
                    }

                    return GetDataSourceExpressionScope(s.parent);
                }

                return null;
            }
        }

        /// <summary>
        /// Holds one key and value inline. It switches to a HybridDictionary once a second distinct
        /// key arrives. Keys are compared by reference in the inline form and by equality in the
        /// dictionary.
        /// </summary>
        private class ExpressionInfo
        {
            private object key;
            private object value;
            private HybridDictionary values;

            internal ExpressionInfo()
            {
            }

            internal bool TryGet(object key, out object value)
            {
                value = null;

                if (values == null)
                {
                    if (this.key == key)
                    {
                        value = this.value;
                        return true;
                    }

                    return false;
                }
                else
                {
                    if (values.Contains(key))
                    {
                        value = values[key];
                        return true;
                    }

                    return false;
                }
            }

            internal void Set(object key, object value)
            {
                if (values != null)
                {
                    values[key] = value;
                }
                else
                {
                    // A null key means the inline slot is empty. Add rejects null keys.
                    if (this.key == null)
                    {
                        this.key = key;
                        this.value = value;
                    }
                    else
                    {
                        // Moves the inline pair into the dictionary and clears the slot, so
                        // lookups use only the dictionary from now on. Setting the same key again
                        // also takes this path.
                        if (values == null)
                        {
                            values = new HybridDictionary();
                            values[this.key] = this.value;
                            this.key = null;
                            this.value = null;
                        }

                        values[key] = value;
                    }
                }
            }
        }
    }
}
