/*
 * Shows an ExternalRecipient read-only by its external email.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyExternalRecipientEditor : ReadonlyRecipientEditor
    {
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            // Any recipient type other than ExternalRecipient fails the guard.
            Guard.ArgumentIsOfType("recipient", typeof(ExternalRecipient), recipient);

            EnsureChildControls();

            var externalRecipient = (ExternalRecipient)recipient;
            this.Recipient = externalRecipient;

            // A null email gives null text; otherwise the value's string form is shown.
            Text = externalRecipient.ExternalEmail == null ? null : externalRecipient.ExternalEmail.ToString();
        }
    }
}
