namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Forms;

    /// <summary>
    /// Represents a <see cref="ExpressionTreeNode"/> that reflects an <see cref="Activity"/>.
    /// </summary>
    public class ActivityExpressionTreeNode : ExpressionTreeNode
    {
        private Activity activity;

        /// <summary>
        /// The parameterless constructor leaves Activity null.
        /// </summary>
        public ActivityExpressionTreeNode() { }

        public ActivityExpressionTreeNode(Activity activity, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.activity = activity;
        }

        /// <summary>
        /// Gets the node type.
        /// </summary>
        public override ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.Activity; }
        }

        /// <summary>
        /// Gets the activity.
        /// </summary>
        public Activity Activity
        {
            get { return activity; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override Type Type
        {
            // Reports the ActivityView type rather than Activity, so child members are resolved
            // against the view.
            get { return typeof(ActivityView); }
        }
    }
}
