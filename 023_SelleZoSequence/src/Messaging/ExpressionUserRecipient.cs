/*
 * Resolves recipients to user ids by invoking a required expression against the workflow and
 * activity instances, which supplies the ids for UserRecipientBase. Items may be users, user
 * views, ints or text holding an id. Equality compares the base recipient plus the expression's
 * text.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Runtime;

    /// <summary>
    /// The users an expression gives: users, user views or user ids, one or many.
    /// </summary>
    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.ExpressionUserRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class ExpressionUserRecipient : UserRecipientBase
    {
        [ExpressionValidation(IsRequired = true)]
        public virtual SqExpression Expression
        {
            get { return Get<SqExpression>("Expression"); }
            set { Set<SqExpression>("Expression", value); }
        }

        public override string RecipientTypeDisplayName
        {
            get { return "User Expression"; }
        }

        protected override IEnumerable<int> GetUserIds(WorkflowInstance workflowInstance, ActivityInstance activityInstance, IWorkflowEngine engine)
        {
            var userIds = new List<int>();
            // Invoked as object so that any shape of result can be handled below.
            var result = Expression.Invoke<object>(workflowInstance, activityInstance);

            // A string is one value, not a sequence of characters.
            foreach (var item in result is string || !(result is IEnumerable) ? new[] { result } : (IEnumerable)result)
            {
                if (item == null || DBNull.Value.Equals(item))
                {
                    continue;
                }

                int userId;
                // IUserInfo and UserView give their UserId, an int is taken as it is, and anything
                // else is parsed from its text.
                if (item is IUserInfo)
                {
                    userId = ((IUserInfo)item).UserId;
                }
                else if (item is UserView)
                {
                    userId = ((UserView)item).UserId;
                }
                else if (item is int)
                {
                    userId = (int)item;
                }
                else
                {
                    // A failed parse leaves userId at 0: "abc" gives 0 and is dropped below, while
                    // "42" gives 42.
                    int.TryParse(item.ToString(), out userId);
                }

                // Zero stands for "no user".
                if (userId != 0)
                {
                    // Duplicates are kept; ProcessRoleRecipient, unlike this, filters them.
                    userIds.Add(userId);
                }
            }

            return userIds;
        }

        public override string ToString()
        {
            // Shows "?" when no expression is set.
            return (Expression != null) ? Expression.ToString() : "?";
        }

        public override bool Equals(Recipient other)
        {
            var recipient = other as ExpressionUserRecipient;
            // Expressions are compared by their string form. Convert.ToString turns null into an
            // empty string, so two unset expressions match.
            return base.Equals(recipient) && Convert.ToString(this.Expression) == Convert.ToString(recipient.Expression);
        }
    }
}
