/*
 * Edits the ExternalEmail expression of an ExternalRecipient with the inherited picker, which
 * CreateChildControls gives its own empty message and a String expression type. SetRecipient loads
 * the stored expression and then lets the base overwrite it with posted text. Save writes the
 * parsed Expression back.
 */
using System;

using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ExternalRecipientEditor : ExpressionRecipientEditor
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            EmptyMessage = "Add an External User/s";
            // Because the value is not null, this also sets the validator's type.
            ExpressionType = TypeCode.String;

            ChildControlsCreated = true;
        }

        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ExternalRecipient), recipient);

            EnsureChildControls();
            ExternalRecipient externalRecipient = (ExternalRecipient)recipient;
            Recipient = externalRecipient;

            // Must come before base.SetRecipient, so posted text, if any, wins.
            Expression = externalRecipient.ExternalEmail;

            base.SetRecipient(recipient);
        }

        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ExternalRecipient), recipient);

            EnsureChildControls();

                        ((ExternalRecipient)recipient).ExternalEmail = Expression;
        }
    }
}
