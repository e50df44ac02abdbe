using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// A data source parameter whose value is computed from an expression string each time it is
    /// evaluated, not from a fixed value. The expression is kept in view state.
    /// </summary>
    public sealed class ExpressionParameter : Parameter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionParameter"/> class.
        /// </summary>
        public ExpressionParameter()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionParameter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="expression">The expression.</param>
        public ExpressionParameter(string name, string expression)
            : base(name)
        {
            Expression = expression;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionParameter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dbType">Type of the db.</param>
        /// <param name="expression">The expression.</param>
        public ExpressionParameter(string name, System.Data.DbType dbType, string expression)
            : base(name, dbType)
        {
            Expression = expression;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionParameter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="expression">The expression.</param>
        public ExpressionParameter(string name, TypeCode type, string expression)
            : base(name, type)
        {
            Expression = expression;
        }

        /// <summary>
        /// Used by Clone. The base copy carries the name and type, and the expression is copied
        /// separately because it lives in this instance's view state.
        /// </summary>
        private ExpressionParameter(ExpressionParameter original)
            : base(original)
        {
            Expression = original.Expression;
        }

        /// <summary>
        /// Gets or sets the expression.
        /// </summary>
        /// <value>The expression.</value>
        public string Expression
        {
            // An unset expression reads as an empty string, never null.
            get { return ViewState.Get("Expression", string.Empty); }
            set
            {
                // The change notification is raised only on a real change, so assigning the same
                // expression again does not make the owning data source refresh.
                if (Expression != value)
                {
                    ViewState.Set("Expression", value);
                    OnParameterChanged();
                }
            }
        }

        /// <summary>
        /// Creates a new <see cref="T:System.Web.UI.WebControls.Parameter"/> object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:System.Web.UI.WebControls.Parameter"/> that is a copy of this instance.
        /// </returns>
        protected override Parameter Clone()
        {
            return new ExpressionParameter(this);
        }

        /// <summary>
        /// Evaluates the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="control">The control.</param>
        protected override object Evaluate(HttpContext context, Control control)
        {
            // Without an HTTP context nothing is evaluated and the parameter yields null.
            if (context != null)
            {
                string expression = Expression;

                if (!string.IsNullOrEmpty(expression))
                {
                    Compilation.SqExpressionBuilder builder = new Compilation.SqExpressionBuilder();
                    // The expression is wrapped in braces before it goes to the builder, so "Now"
                    // is evaluated as "{Now}". Null or empty expressions never reach this point
                    // and yield null.
                    return builder.EvaluateExpression("{" + expression + "}", control, null);
                }
            }

            return null;
        }
    }
}
