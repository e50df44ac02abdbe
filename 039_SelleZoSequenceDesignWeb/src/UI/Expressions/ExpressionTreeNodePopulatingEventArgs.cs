/*
 * Cancelable event data that carries one ExpressionTreeNode, fixed at construction.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System.ComponentModel;

    public sealed class ExpressionTreeNodePopulatingEventArgs : CancelEventArgs
    {
        readonly ExpressionTreeNode node;

        public ExpressionTreeNodePopulatingEventArgs(ExpressionTreeNode node)
        {
            this.node = node;
        }

        public ExpressionTreeNode Node
        {
            get { return node; }
        }
    }
}
