namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Represents a <see cref="ExpressionTreeNode"/> that reflects an object's member.
    /// </summary>
    public class MemberExpressionTreeNode : ExpressionTreeNode
    {
        private Type declaringType;
        private string memberName;
        private Type memberType;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberExpressionTreeNode"/> class.
        /// </summary>
        public MemberExpressionTreeNode() { }

        public MemberExpressionTreeNode(Type declaringType, string memberName, Type memberType, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.declaringType = declaringType;
            this.memberName = memberName;
            this.memberType = memberType;
        }

        /// <summary>
        /// Gets the type of the node.
        /// </summary>
        /// <value>The type of the node.</value>
        public override ExpressionTreeNodeType NodeType
        {
            get { return ExpressionTreeNodeType.ObjectMember; }
        }

        /// <summary>
        /// Gets the declaring type.
        /// </summary>
        /// <value>The declaring type.</value>
        public Type DeclaringType
        {
            get { return declaringType; }
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        /// <value>The name of the member.</value>
        public string MemberName
        {
            get { return memberName; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override Type Type
        {
            get { return memberType; }
        }
    }
}
