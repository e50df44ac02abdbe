/*
 * Shows an ExpressionDepartmentRecipient read-only as the text of its expression, using a text
 * skin meant for long single-line content.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyExpressionGroupRecipientEditor : ReadonlyRecipientEditor
    {
        protected override void CreateChildControls()
        {
            // Set before the base call, so the skin ID is already assigned while the base builds
            // its children.
            TextSkinID = "RecipientExpressionBlockWithTextOverflowNoWrapCustom";

            base.CreateChildControls();
        }

        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            // Only ExpressionDepartmentRecipient is accepted; any other recipient type fails the
            // guard before anything is shown.
            Guard.ArgumentIsOfType("recipient", typeof(ExpressionDepartmentRecipient), recipient);

            EnsureChildControls();

            var expressionRecipient = (ExpressionDepartmentRecipient)recipient;
            this.Recipient = expressionRecipient;

            // A missing expression leaves the text null rather than empty.
            Text = expressionRecipient.Expression == null ? null : expressionRecipient.Expression.ToString();
        }
    }
}
