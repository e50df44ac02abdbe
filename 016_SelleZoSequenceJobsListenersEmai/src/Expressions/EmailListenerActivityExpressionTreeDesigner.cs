/*
 * Extends the activity-view expression tree designer so an email listener activity shows its email
 * as one member node of type MailMessage. Populate lets the base class add its nodes first and
 * then appends the email node under the same parent. The metadata property list drops members
 * named Data and Email.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Reflection;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Jobs.Listeners.Email.Activities;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Expressions
{
    public class EmailListenerActivityExpressionTreeDesigner : ActivityViewExpressionTreeDesigner
    {
        public override void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            base.Populate(parent, tree, expression, info, parentExpression);
            PopulateEmail(parent, tree, expression, info, parentExpression);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
		{
            // Filters by member name only, so any base metadata member called Data or Email is
            // left out of the list.
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Data" && m.Name != "Email");
		}

        protected void PopulateEmail(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
            base.NormalizeProperty("Email", expression, tree);
            var emailType = typeof(MailMessage);
            var emailNode = tree.Factory.CreateMemberNode(typeof(EmailListenerActivityView), "Email", emailType, parentExpression);
            parent.AddChildNode(emailNode);
        }
    }
}
