/*
 * A member node for a method that records whether the method is global. When rendering, a global
 * method uses the base two-argument RenderExpression with true, and any other method uses the
 * default overload. The parameterless constructor leaves isGlobal false.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Expressions
{
    public class MethodExpressionTreeNode : MemberExpressionTreeNode
    {
        public MethodExpressionTreeNode() { }

        public MethodExpressionTreeNode(Type declaringType, MethodInfo method, TreeView owner, bool isGlobal, bool isRoot) : base(declaringType, method.Name, method.ReturnType, owner, isRoot)
        {
            this.isGlobal = isGlobal;
        }

        protected override void RenderExpression(System.Web.UI.HtmlTextWriter writer)
        {
            if (isGlobal)
            {
                base.RenderExpression(writer, true);
            }
            else
            {
                base.RenderExpression(writer);
            }
        }

        private bool isGlobal;
    }
}
