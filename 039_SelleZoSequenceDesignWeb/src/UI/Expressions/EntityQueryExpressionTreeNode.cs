/*
 * Tree node wrapping one entity query and reported as an EntityQuery node; the parameterless
 * constructor leaves the query null.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;

    public class EntityQueryExpressionTreeNode : ExpressionTreeNode
    {
        private EntityQuery entityQuery;

        public EntityQueryExpressionTreeNode()
        {
        }

        public EntityQueryExpressionTreeNode(EntityQuery entityQuery, TreeView owner, bool isRoot)
            : base(owner, isRoot)
        {
            this.entityQuery = entityQuery;
        }

        public override ExpressionTreeNodeType NodeType
        {
            get
            {
                return ExpressionTreeNodeType.EntityQuery;
            }
        }

        public EntityQuery EntityQuery
        {
            get
            {
                return entityQuery;
            }
        }

        /// <summary>
        /// The type is fixed to IEntityQueryView and does not depend on the wrapped query.
        /// </summary>
        public override Type Type
        {
            get
            {
                return typeof(SelleZo.Sequence.Linq.IEntityQueryView);
            }
        }
    }
}
