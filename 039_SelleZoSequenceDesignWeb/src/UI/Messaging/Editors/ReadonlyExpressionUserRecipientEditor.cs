/*
 * Shows an ExpressionUserRecipient read-only as the text of its expression, using a text skin
 * meant for long single-line content.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyExpressionUserRecipientEditor : ReadonlyRecipientEditor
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
            // Only ExpressionUserRecipient is accepted; any other recipient type fails the guard
            // before anything is shown.
            Guard.ArgumentIsOfType("recipient", typeof(ExpressionUserRecipient), recipient);

            EnsureChildControls();

            var expressionUserRecipient = (ExpressionUserRecipient)recipient;
            this.Recipient = expressionUserRecipient;

            // A missing expression leaves the text null rather than empty.
            Text = expressionUserRecipient.Expression == null ? null : expressionUserRecipient.Expression.ToString();
        }
    }
}
