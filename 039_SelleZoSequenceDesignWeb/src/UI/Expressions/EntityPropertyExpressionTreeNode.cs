/*
 * Tree node wrapping one entity property, created with its owner view and a root flag. EntityType
 * and PropertyName read straight through to the wrapped property, so both need a node built with a
 * property rather than with the parameterless constructor. The node reports itself as an
 * EntityProperty node that is primitive and typed as int.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;

    public class EntityPropertyExpressionTreeNode : ExpressionTreeNode
    {
        private EntityProperty entityProperty;

        public EntityPropertyExpressionTreeNode()
        {
        }

        public EntityPropertyExpressionTreeNode(EntityProperty entityProperty, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.entityProperty = entityProperty;
        }

        public override ExpressionTreeNodeType NodeType
        {
            get
            {
                return ExpressionTreeNodeType.EntityProperty;
            }
        }

        public EntityProperty EntityProperty
        {
            get
            {
                return entityProperty;
            }
        }

        public EntityType EntityType
        {
            get
            {
                return entityProperty.DeclaringType;
            }
        }

        public string PropertyName
        {
            get
            {
                return entityProperty.Name;
            }
        }

        protected override bool IsPrimitive
        {
            get { return true; }
        }

        /// <summary>
        /// Every entity property node reports int, whatever the wrapped property holds.
        /// </summary>
        public override Type Type
        {
            get
            {
                return typeof(int);
            }
        }

    }
}
