/*
 * Shows a UserRecipient read-only, with its Name as the text and its Email as the description,
 * after checking the argument is a non-null UserRecipient.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyUserRecipientEditor : ReadonlyRecipientEditor
    {
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(UserRecipient), recipient);

            EnsureChildControls();
            UserRecipient userRecipient = (UserRecipient)recipient;
            Recipient = userRecipient;

            Text = userRecipient.Name;
            Description = userRecipient.Email;
        }
    }
}
