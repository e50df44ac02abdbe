using System;
using System.Linq.Expressions;

using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// Represents the binding context used by dynamic proxy generated assemblies.
    /// </summary>
    public sealed class BindingContext
    {
        private MethodBinding methodBinding;
        private ExpressionParseContext parseContext;

        /// <exclude/>
        public BindingContext(ExpressionParseContext parseContext)
        {
            // A null parse context is replaced with a fresh one, so ParseContext and the members
            // that forward to it never see null.
            this.parseContext = parseContext ?? ExpressionParseContext.Create();
        }

        // ReSharper disable once UnusedMember.Global
        internal BindingContext(ExpressionParseContext parseContext, MethodBinding methodBinding)
        {
            this.parseContext = parseContext ?? ExpressionParseContext.Create();
            // Only this constructor sets the method binding; through the public constructor
            // MethodBinding and TypeBinding stay null.
            this.methodBinding = methodBinding;
        }

        /// <summary>
        /// Gets the type binding for the method being called.
        /// </summary>
        public TypeTypeBinding TypeBinding => (TypeTypeBinding)methodBinding?.Root;

        /// <summary>
        /// Gets the current method binding.
        /// </summary>
        public MethodBinding MethodBinding => methodBinding;

        /// <summary>
        /// Gets the parse context used.
        /// </summary>
        public ExpressionParseContext ParseContext => parseContext;

        internal RuntimeExpression RuntimeExpr => parseContext.RuntimeExpr;

        internal ParameterExpression RuntimeExprParameter => parseContext.RuntimeExprParameter;

        /// <summary>
        /// Every push must be matched by PopDataSource, or later expressions resolve against a
        /// stale source.
        /// </summary>
        internal void PushDataSource(Expression expression, Type dataSourceType) => parseContext.PushDataSource(expression, dataSourceType);

        internal void PopDataSource() => parseContext.PopDataSource();

        /// <summary>
        /// Parsing uses this context's data source stack, so pushes and pops around a parse decide
        /// which source names resolve to.
        /// </summary>
        internal Expression ParseExpression(string expression) => SqExpression.Object(expression).Parse(parseContext).Body;

        internal Expression ParseExpression(string expression, Type resultType) => SqExpression.Object(expression).Parse(resultType, parseContext).Body;
    }
}
