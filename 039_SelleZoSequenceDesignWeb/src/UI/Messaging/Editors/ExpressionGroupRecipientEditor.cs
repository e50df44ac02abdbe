/*
 * Edits the Expression of an ExpressionDepartmentRecipient through the inherited expression
 * picker. SetRecipient checks the argument, loads the stored expression and then calls the base,
 * whose posted text replaces it after a failed check. Save writes the picker's parsed Expression
 * back into the recipient.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ExpressionGroupRecipientEditor : ExpressionRecipientEditor
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Marks the controls as built, so later EnsureChildControls calls do not run creation
            // again.
            ChildControlsCreated = true;
        }

        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ExpressionDepartmentRecipient), recipient);

            EnsureChildControls();
            ExpressionDepartmentRecipient departmentRecipient = (ExpressionDepartmentRecipient)recipient;
            Recipient = departmentRecipient;

            Expression = departmentRecipient.Expression;

            base.SetRecipient(recipient);
        }

        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ExpressionDepartmentRecipient), recipient);

            EnsureChildControls();

            ((ExpressionDepartmentRecipient)recipient).Expression = Expression;
        }
    }
}
