/*
 * Holds the mutable state of one expression compilation: the lambda parameters with their bound
 * values, the chain of parse scopes, the well known types and filters, and stacks for data
 * sources, aggregates and the implicit 'it' parameter. Create builds a context from raw arguments
 * or SqExpressionParameters and then copies the workflow, activity and form from the runtime
 * expression. Normalizers read and extend its Scope and WellKnownTypes while an expression is
 * parsed. PushDataSource and PopDataSource must be called in pairs: each push enters a scope and
 * sets RuntimeExpr.DataSourceType, and each pop exits that scope and restores the previous type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Dynamic;
using System.Linq.Expressions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Forms;

using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Expressions.Compilation
{
    /// <summary>
    /// ExpressionParseContext class.
    /// </summary>
    public sealed class ExpressionParseContext
    {

        /// <summary>
        /// Parallel stacks that are pushed and popped together, so their counts stay equal.
        /// EnsureDataSources creates both on first use.
        /// </summary>
        private Stack<Expression> dataSourcesExpressionStack;
        private Stack<Type> dataSourcesTypeStack;

        /// <summary>
        /// The runtime expression's data source type as it was at construction. It is restored once
        /// the last pushed data source is popped.
        /// </summary>
        private Type savedDataSourceType;
        /// <summary>
        /// Grows during parsing, and Add is unchecked, so the same type can appear more than once.
        /// </summary>
        private List<Type> wellKnownTypes;
        private List<IWellKnownTypeFilter> wellKnownTypeFilters;
        private readonly RuntimeExpression rt;
        private Workflow workflow;
        private Activity activity;
        private Form form;

        private ExpressionParseScope scope;

        private readonly SqExpressionParameters expressionParameters;
        /// <summary>
        /// Index-aligned with values. Index 0 is always the 'rt' RuntimeExpression parameter bound
        /// to this.rt, followed by one entry per named parameter in enumeration order.
        /// </summary>
        private readonly ParameterExpression[] parameters;
        private readonly object[] values;

        /// <summary>
        /// Created lazily by the Extensions property, with case-insensitive keys.
        /// </summary>
        private IDictionary<string, Expression> extensions;

        /// <summary>
        /// Both stacks are created lazily; their Peek-based properties return a fallback while they
        /// are empty.
        /// </summary>
        private Stack<Expression> aggregateExpressionStack;
        private Stack<ParameterExpression> itParameterStack;

        /// <summary>
        /// The constructor reads rt.DataSourceType, so expressionParameters.RuntimeExpression must
        /// be non-null.
        /// </summary>
        private ExpressionParseContext(SqExpressionParameters expressionParameters)
        {
            this.expressionParameters = expressionParameters;
            this.rt = expressionParameters.RuntimeExpression;

            if (expressionParameters.NamedParameters != null)
            {
                var paraList = new List<ParameterExpression>();
                var valueList = new List<object>();
                // rt is added first so that RuntimeExprParameter can always read it at index 0.
                paraList.Add(Expression.Parameter(typeof(RuntimeExpression), "rt"));
                valueList.Add(this.rt);
                foreach (var namedParameter in expressionParameters.NamedParameters)
                {
                    var name = namedParameter.Key;
                    var item = namedParameter.Value;
                    Type type;
                    // A ConstantExpression is unwrapped: its declared Type becomes the parameter
                    // type and its Value becomes the bound value. Any other item uses its runtime
                    // type, or object when it is null. For example, a boxed 5 under name "x" gives
                    // an Int32 parameter "$x" bound to 5.
                    if (item is ConstantExpression)
                    {
                        var constantExpression = (ConstantExpression)item;
                        type = constantExpression.Type;
                        item = constantExpression.Value;
                    }
                    else
                    {
                        type = item == null ? typeof(object) : item.GetType();
                    }
                    // A null or empty name yields a parameter with the empty name, which
                    // ItParameter falls back to.
                    paraList.Add(Expression.Parameter(type, string.IsNullOrEmpty(name) ? "" : ("$" + name)));
                    valueList.Add(item);
                }
                this.parameters = paraList.ToArray();
                this.values = valueList.ToArray();
            }
            else
            {
                this.parameters = new[] { Expression.Parameter(typeof(RuntimeExpression), "rt") };
                this.values = new object[] { this.rt };
            }

            // Captured before any push so that PopDataSource can restore it.
            savedDataSourceType = rt.DataSourceType;

            wellKnownTypes = new List<Type>();
            wellKnownTypeFilters = new List<IWellKnownTypeFilter>();

            // Both the type and the type TypeUtil.GetEnumerableElementType returns for it become
            // well known.
            if (savedDataSourceType != null)
            {
                wellKnownTypes.Add(savedDataSourceType);
                wellKnownTypes.Add(TypeUtil.GetEnumerableElementType(savedDataSourceType));
            }

            // Opens the root scope, whose expression is null and whose parent is the still-null
            // scope field.
            EnterScope();
        }

        /// <summary>
        /// Gets the well known types.
        /// </summary>
        /// <value>The well known types.</value>
        public IList<Type> WellKnownTypes
        {
            get { return wellKnownTypes; }
        }

        /// <summary>
        /// Gets the well known type filters.
        /// </summary>
        /// <value>The well known type filters.</value>
        public IList<IWellKnownTypeFilter> WellKnownTypeFilters
        {
            get { return wellKnownTypeFilters; }
        }

        /// <summary>
        /// Gets the runtime expr.
        /// </summary>
        public RuntimeExpression RuntimeExpr
        {
            get
            {
                return rt;
            }
        }

        /// <summary>
        /// Gets the workflow.
        /// </summary>
        /// <value>The workflow.</value>
        public Workflow Workflow
        {
            get { return this.workflow; }
        }

        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <value>The activity.</value>
        public Activity Activity
        {
            get { return this.activity; }
        }

        /// <summary>
        /// Gets the form.
        /// </summary>
        /// <value>The form.</value>
        public Form Form
        {
            get { return this.form; }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        /// <value>The scope.</value>
        public ExpressionParseScope Scope
        {
            get { return this.scope; }
        }

        /// <summary>
        /// Gets the engine.
        /// </summary>
        /// <value>The engine.</value>
        public IWorkflowEngine Engine
        {
            get { return this.rt.Engine; }
        }

        /// <summary>
        /// Returns the dictionary from the parameters as is, which may be null.
        /// </summary>
        public IDictionary<string, object> NamedParameters
        {
            get { return this.expressionParameters.NamedParameters; }
        }

        internal SqExpressionParameters ExpressionParameters
        {
            get { return this.expressionParameters; }
        }

        internal ParameterExpression RuntimeExprParameter
        {
            get
            {
                // Relies on the constructor always placing the RuntimeExpression parameter first.
                return this.parameters[0];
            }
        }

        internal ParameterExpression[] Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        internal object[] Values
        {
            get { return this.values; }
        }

        internal IDictionary<string, Expression> Extensions
        {
            get
            {
                // TryGetExtension reads the field directly, so a lookup alone never creates this
                // dictionary.
                if (this.extensions == null)
                {
                    this.extensions = new Dictionary<string, Expression>(StringComparer.OrdinalIgnoreCase);
                }
                return this.extensions;
            }
        }

        internal Expression AggregateExpression
        {
            get
            {
                // Returns the innermost pushed aggregate, or null when none is active.
                if (this.aggregateExpressionStack != null && this.aggregateExpressionStack.Count != 0)
                {
                    return this.aggregateExpressionStack.Peek();
                }
                return null;
            }
        }

        internal Stack<Expression> AggregateExpressionStack
        {
            get
            {
                if (this.aggregateExpressionStack == null)
                {
                    this.aggregateExpressionStack = new Stack<Expression>();
                }
                return this.aggregateExpressionStack;
            }
        }

        internal ParameterExpression ItParameter
        {
            get
            {
                // Inside an aggregate or loop, the innermost pushed parameter wins. The fallback
                // below returns null when no named parameter has the empty name.
                if (this.itParameterStack != null && this.itParameterStack.Count != 0)
                {
                    return this.itParameterStack.Peek();
                }
                // Outside an aggregate or a loop, the unnamed parameter (a named parameter given the
                // empty name, such as the row of a query predicate) is 'it'.
                return this.parameters.FirstOrDefault(p => p.Name == string.Empty);
            }
        }

        internal Stack<ParameterExpression> ItParameterStack
        {
            get
            {
                if (this.itParameterStack == null)
                {
                    this.itParameterStack = new Stack<ParameterExpression>();
                }
                return this.itParameterStack;
            }
        }

        internal Expression[] DataSources
        {
            get
            {
                // A Stack enumerates from the top, so Reverse puts the outermost data source first
                // and the innermost last.
                EnsureDataSources();
                return dataSourcesExpressionStack.Reverse().ToArray();
            }
        }

        /// <summary>
        /// Creates the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public static ExpressionParseContext Create(params object[] args)
        {
            // If not specified in the 
            // arguments, create "default" expression parameters.
            // This way the Compiler can always proceed.
            if (args.Length == 1 && args[0] is ExpressionParseContext)
            {
                // A context passed alone is returned as the same instance, not a copy.
                return (ExpressionParseContext)args[0];
            }

            SqExpressionParameters expressionParameters = null;

            if (args.Length == 1 && args[0] is SqExpressionParameters)
            {
                expressionParameters = (SqExpressionParameters)args[0];
            }
            else
            {
                // Any other argument list, including an empty one, is passed to
                // SqExpressionParameters.Create.
                expressionParameters = SqExpressionParameters.Create(args);
            }

            ExpressionParseContext context = null;

            if (expressionParameters.ExpressionParseContextFactory != null)
            {
                // A factory may supply its own context. A null result falls back to default
                // construction. A factory-made context skips the workflow, activity and form
                // copying below.
                context = expressionParameters.ExpressionParseContextFactory(expressionParameters);

                if (context != null)
                {
                    return context;
                }
            }

            context = new ExpressionParseContext(expressionParameters);
            RuntimeExpression rt = expressionParameters.RuntimeExpression;

            // Each of workflow, activity and form stays null when the runtime expression lacks the
            // matching instance.
            if (rt.WorkflowInstance != null)
            {
                context.workflow = rt.WorkflowInstance.Workflow;
            }

            if (rt.ActivityInstance != null)
            {
                context.activity = rt.ActivityInstance.Activity;
            }

            if (rt.Form != null)
            {
                context.form = rt.Form;
            }

            return context;
        }

        internal void EnterScope()
        {
            EnterScope(null);
        }

        internal void EnterScope(Expression expression)
        {
            // Each new scope takes the current one as its parent, forming a chain that ExitScope
            // unwinds one level at a time.
            scope = new ExpressionParseScope(expression, scope);
        }

        internal void ExitScope()
        {
            // Must balance an earlier EnterScope. Leaving the root scope sets Scope to its null
            // parent.
            scope = scope.Parent;
        }


        internal void PushDataSource(Expression expression)
        {
            // Picks the reader type. A non-enumerable expression type T gives MethodDataReader<T,
            // T>; for example, Customer gives MethodDataReader<Customer, Customer>. An enumerable
            // type gives MethodDataReader<T, element type>.
            var readerGenericType = typeof(MethodDataReader<,>);
            if (TypeUtil.IsEnumerable(expression.Type))
            {
                readerGenericType = readerGenericType.MakeGenericType(expression.Type, TypeUtil.GetEnumerableElementType(expression.Type));
            }
            else
            {
                readerGenericType = readerGenericType.MakeGenericType(expression.Type, expression.Type);
            }

            PushDataSource(expression, readerGenericType);
        }

        internal void PushDataSource(Expression expression, Type dataSourceType)
        {
            // The order matters. Both stacks are pushed, the type is made well known, and the
            // runtime DataSourceType is set. Only then is a scope keyed on the expression entered,
            // so normalizers running inside see the new type.
            EnsureDataSources();

            dataSourcesExpressionStack.Push(expression);
            dataSourcesTypeStack.Push(dataSourceType);

            wellKnownTypes.Add(dataSourceType);
            RuntimeExpr.DataSourceType = dataSourceType;

            EnterScope(expression);
        }

        internal bool TryGetExtension(string id, out Expression e)
        {
            e = null;
            if (this.extensions != null && this.extensions.TryGetValue(id, out e))
            {
                return true;
            }
            return false;
        }

        internal void PopDataSource()
        {
            // Must follow a matching PushDataSource; with nothing pushed, the pops fail.
            dataSourcesExpressionStack.Pop();
            dataSourcesTypeStack.Pop();

            // Restores the enclosing data source's type, or the type saved at construction when no
            // data source remains.
            if (dataSourcesTypeStack.Count > 0)
            {
                RuntimeExpr.DataSourceType = dataSourcesTypeStack.Peek();
            }
            else
            {
                RuntimeExpr.DataSourceType = savedDataSourceType;
            }

            // Leaves the scope entered by the matching push.
            ExitScope();
        }


        private void EnsureDataSources()
        {
            if (dataSourcesExpressionStack == null)
            {
                dataSourcesExpressionStack = new Stack<Expression>();
            }

            if (dataSourcesTypeStack == null)
            {
                dataSourcesTypeStack = new Stack<Type>();
            }
        }
    }
}
