/*
 * Tree node for one workflow property. It keeps the workflow and the property's declared type and
 * reports WorkflowProperties as its node type. It returns that type as Type, so the base class
 * picks the Value prefix and decides selectability from it.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI.WebControls;

    public class WorkflowPropertyExpressionTreeNode : ExpressionTreeNode
    {
        Workflow workflow;
        Type propertyType;

        public WorkflowPropertyExpressionTreeNode() { }

        public WorkflowPropertyExpressionTreeNode(Workflow workflow, Type propertyType, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.workflow = workflow;
            this.propertyType = propertyType;
        }

        public override ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.WorkflowProperties; }
        }

        public Workflow Workflow
        {
            get { return workflow; }
        }

        public override Type Type
        {
            get { return propertyType; }
        }
    }
}
