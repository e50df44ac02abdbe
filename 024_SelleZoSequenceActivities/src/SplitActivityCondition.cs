using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents a condition of a <see cref="SplitActivity"/>.
    /// </summary>
    /// <remarks>
    /// <para>This class cannot be inherited.</para>
    /// </remarks>
    [Serializable]
    public sealed class SplitActivityCondition : WorkflowElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplitActivityCondition"/> class.
        /// </summary>
        public SplitActivityCondition()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitActivityCondition"/> class.
        /// </summary>
        /// <param name="expression">The condition expression tree.</param>
        /// <param name="linkRef">The reference to the link that defines
        /// the execution path taken if the condition is fulfilled.</param>
        public SplitActivityCondition(SqExpression expression, LinkReference linkRef)
            : base()
        {
            this.Expression = expression;
            this.LinkRef = linkRef;
        }

        /// <summary>
        /// Gets or sets the condition expression tree.
        /// </summary>
        /// <value>
        /// An <see cref="SqExpression"/> that contains the data
        /// to construct the condition (expression) tree.
        /// </value>
        /// <remarks>
        /// <para>The expression should evaluate to a <see cref="Boolean"/> result.</para>
        /// </remarks>
        [ExpressionValidation]
        public SqExpression Expression
        {
            // Returns SqExpression.Empty rather than null when no expression has been set.
            get { return this.Get("Expression", SqExpression.Empty); }
            set { this.Set("Expression", value); }
        }

        /// <summary>
        /// Gets or sets the reference to one of the next activity's <see cref="ActivityLink"/>,
        /// that defines the execution path taken if the condition is fulfilled.
        /// </summary>
        /// <value>A <see cref="LinkReference"/> that describes the
        /// activity's <see cref="ActivityLink"/> that defines the
        /// execution path taken if the condition is fulfilled.</value>
        public LinkReference LinkRef
        {
            // Returns whatever the stored value is; no default is supplied, unlike Expression.
            get { return this.Get<LinkReference>("LinkRef"); }
            set { this.Set("LinkRef", value); }
        }
    }
}
