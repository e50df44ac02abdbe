namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.Expressions;

    /// <summary>
    /// The users a database function gives: the function is an expression the instance evaluates,
    /// its result read as users, user views or user ids, as for an expression recipient.
    /// </summary>
    [Serializable]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.SqlFunctionRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class DbFunctionRecipient : ExpressionUserRecipient
    {
        public SqExpression Function
        {
            get { return Expression; }
            set { Expression = value; }
        }

        public override string RecipientTypeDisplayName
        {
            get { return "Database Function"; }
        }
    }
}
