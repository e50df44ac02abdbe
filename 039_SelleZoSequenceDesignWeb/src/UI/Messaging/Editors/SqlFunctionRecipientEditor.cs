/*
 * Shows a DbFunctionRecipient by putting the string form of its Function into Text after checking
 * the argument. Function must be non-null.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class SqlFunctionRecipientEditor : ObsoleteRecipientEditor
    {
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(DbFunctionRecipient), recipient);

            EnsureChildControls();
            DbFunctionRecipient functionRecipient = (DbFunctionRecipient)recipient;
            Recipient = functionRecipient;

            Text = functionRecipient.Function.ToString();
        }
    }
}
