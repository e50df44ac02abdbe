/*
 * Builds the expression-tree nodes that the designer shows for an email activity view. The first
 * designer lists the base view's members except Data and Email, then adds a single Email member
 * node typed as EmailInstance. The second designer fills a "(parameters)" node with one @-prefixed
 * parameter node for each key of the email template property table, sorted by key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Net.Email.Activities;

namespace SelleZo.Sequence.Net.Email.Design.Expressions
{
    /// <summary>
    /// Represents the implementation of EmailActivityView Expression Tree Designer.
    /// </summary>
    public class EmailActivityExpressionTreeDesigner : ActivityViewExpressionTreeDesigner
    {
        public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            // The base members are populated first, so the Email node is appended after them as
            // the last child of parent.
            base.Populate(parent, tree, expression, info, parentExpression);
            PopulateEmail(parent, tree, expression, info, parentExpression);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(SelleZo.Sequence.ActivityView view)
        {
            // Data and Email are removed by name from the base enumeration; Email comes back
            // through PopulateEmail as a single typed node.
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data" && m.Name != "Email");
        }

        protected void PopulateEmail(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {

            NormalizeProperty("Email", expression, tree);

            var type = typeof(EmailInstance);

            // The node is declared on EmailActivityView but typed as EmailInstance, so its
            // children follow EmailInstance's members.
            var node = tree.Factory.CreateMemberNode(typeof(SelleZo.Sequence.Net.Email.Activities.EmailActivityView), "Email", type, parentExpression);

            parent.AddChildNode(node);
        }
    }

    internal sealed class EmailTemplateExpressionPropertiesTreeDesigner : IExpressionTreeDesigner
    {
        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            parent.Text = "(parameters)";
            // An empty expression makes the group node only a container; the child nodes carry the
            // usable expressions.
            parent.Expression = string.Empty;

            // Sorting by key keeps the parameter list in the same order whatever order the table
            // enumerates in.
            foreach (var kvp in EmailTemplateExpressionProperties.PropertiesTable.OrderBy(m => m.Key))
            {
                // For example, a key "Name" gives "@Name", used as both the node's text and its
                // expression.
                var parameterExpression = "@" + kvp.Key;
                var node = tree.Factory.CreateParameterNode(parameterExpression, parameterExpression);

                parent.AddChildNode(node);
            }
        }
    }
}
