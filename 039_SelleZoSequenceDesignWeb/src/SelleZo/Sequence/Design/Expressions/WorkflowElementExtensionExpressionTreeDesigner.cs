/*
 * Lists the extensions of an extensible workflow element. Populate resolves the element from the
 * scope and adds a node for each extension whose view is non-null. Each node is typed to the
 * view's runtime type and marked to populate on demand. HasExtensions applies the same non-null
 * view test, which lets the activity view designer decide whether to show its "Extensions" member.
 */
using System;
using System.Linq.Expressions;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Expressions
{
    public class WorkflowElementExtensionExpressionTreeDesigner : IExpressionTreeDesigner
    {
        #region IExpressionTreeDesigner Members

        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            IExtensibleWorkflowElement extensibleWorkflowElement = tree.ParseContext.Scope.Find(expression, typeof(IExtensibleWorkflowElement)) as IExtensibleWorkflowElement;
            if (extensibleWorkflowElement != null)
            {
                foreach (IWorkflowElementExtension extension in extensibleWorkflowElement.Extensions)
                {
                    object view = extension.GetView();
                    if (view != null)
                    {
                        string extensionName = extension.Name;

                        IExpressionTreeNode colNode = tree.Factory.CreateTypeNode(view.GetType());
                        colNode.Text = extensionName;
                        // An extension named Audit under parent P gives P["Audit"], with embedded
                        // quotes doubled.
                        colNode.Expression = parentExpression + "[\"" + FixExtensionName(extensionName) + "\"]";
                        // The node's children are not built now; they are filled in only when the
                        // node is populated on demand.
                        colNode.PopulateOnDemand = true;
                        parent.AddChildNode(colNode);
                    }
                }
            }
        }

        #endregion

        private string FixExtensionName(string columnName)
        {
            return columnName.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Returns true at the first extension with a view and false when every view is null or
        /// there are no extensions.
        /// </summary>
        internal static bool HasExtensions(IExtensibleWorkflowElement workflowElement)
        {
            foreach (IWorkflowElementExtension extension in workflowElement.Extensions)
            {
                if (extension.GetView() != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
