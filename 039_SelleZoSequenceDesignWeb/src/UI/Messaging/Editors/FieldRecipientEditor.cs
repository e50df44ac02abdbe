/*
 * Shows a FieldRecipient by putting the string form of its Expression into Text after checking the
 * argument. The Expression must be non-null.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class FieldRecipientEditor : ObsoleteRecipientEditor
    {
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(FieldRecipient), recipient);

            EnsureChildControls();
            FieldRecipient fieldRecipient = (FieldRecipient)recipient;
            Recipient = fieldRecipient;

            Text = fieldRecipient.Expression.ToString();
        }
    }
}
