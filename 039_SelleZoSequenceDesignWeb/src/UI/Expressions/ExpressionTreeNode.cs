/*
 * Base tree node for the expression tree. It stores its expression in the TreeNode Value behind a
 * two-character prefix chosen from the node's Type. Before its text it renders a hidden, disabled
 * input that carries the expression and whether the node may be selected. Subclasses override Type
 * and NodeType, and child nodes are added only after the owning ExpressionTreeView approves them.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Utility;
    using Expressions = SelleZo.Sequence.Design.Expressions;

    /// <summary>
    /// A <see cref="ExpressionTreeNode"/> node of a <see cref="ExpressionTreeView"/> control.
    /// </summary>
    public class ExpressionTreeNode : TreeNode, Expressions.IExpressionTreeNode
    {
        ExpressionTreeView owner;

        public ExpressionTreeNode() { }

        public ExpressionTreeNode(System.Web.UI.WebControls.TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            // Null when the owner is not an ExpressionTreeView; AddChildNode and RenderExpression
            // need a non-null owner.
            this.owner = owner as ExpressionTreeView;
        }

        public Expressions.IExpressionTreeView Owner
        {
            get { return owner; }
        }

        string Expressions.IExpressionTreeNode.Text
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        bool Expressions.IExpressionTreeNode.PopulateOnDemand
        {
            get { return this.PopulateOnDemand; }
            set { this.PopulateOnDemand = value; }
        }

        public string Expression
        {
            get
            {
                // Strips the prefix, so a Value of "p:Amount" yields "Amount".
                string value = this.Value;

                if (!String.IsNullOrEmpty(value))
                    return value.Substring(2);

                return String.Empty;
            }
            set
            {

                if (!String.IsNullOrEmpty(value))
                {
                    // The prefix reflects Type at the moment of assignment: v: for void, c: for
                    // non-primitive, p: for primitive. A subclass's type must therefore be set
                    // before Expression is assigned.
                    if (this.Type == typeof(void))
                        this.Value = "v:" + value;
                    else if (!TypeUtil.IsPrimitiveType(this.Type))
                        this.Value = "c:" + value;
                    else
                        this.Value = "p:" + value;
                }
                else
                    this.Value = String.Empty;
            }
        }

        protected virtual bool IsPrimitive
        {
            // True only when the stored prefix is p:, that is, when Type was primitive at the time
            // Expression was set.
            get { return this.Value.StartsWith("p:"); }
        }

        public virtual ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.Unknown; }
        }

        public virtual Type Type
        {
            get { return typeof(void); }
        }

        public bool AddChildNode(Expressions.IExpressionTreeNode child)
        {
            ExpressionTreeNode node = child as ExpressionTreeNode;

            // Returns false for children that are not ExpressionTreeNode, and also when the
            // owner's OnNodePopulating returns false.
            if (node != null && owner.OnNodePopulating(node))
            {
                this.ChildNodes.Add(node);
                return true;
            }

            return false;
        }

        protected override void RenderPreText(HtmlTextWriter writer)
        {
            this.RenderExpression(writer);

            base.RenderPreText(writer);
        }

        /// <summary>
        /// Writes expression
        /// </summary>
        protected virtual void RenderExpression(HtmlTextWriter writer)
        {
            if (!String.IsNullOrEmpty(this.Expression))
            {
                bool allowSelection = true;

                // When complex selection is disallowed, a node is selectable if either its stored
                // prefix or its current Type marks it as primitive.
                if (!this.owner.AllowComplexTypeSelection)
                    allowSelection = this.IsPrimitive || TypeUtil.IsPrimitiveType(this.Type);

                this.RenderExpression(writer, allowSelection);
            }
        }

        protected virtual void RenderExpression(HtmlTextWriter writer, bool allowSelection)
        {
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "text");
            writer.WriteAttribute("style", "display:none;");
            writer.WriteAttribute("disabled", "disabled");
            writer.WriteAttribute("allowSelection", allowSelection ? "1" : "0");
            // The expression is HTML-encoded into the value attribute, and the input is hidden and
            // disabled so it is neither shown nor editable.
            writer.WriteAttribute("value", this.Expression, true);
            writer.Write(" />");
        }
    }
}
