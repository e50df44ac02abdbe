/*
 * Shows a DepartmentRecipient read-only, with its name as the text and its path as the
 * description.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyGroupRecipientEditor : ReadonlyRecipientEditor
    {
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            // Any recipient type other than DepartmentRecipient fails the guard before the text is
            // set.
            Guard.ArgumentIsOfType("recipient", typeof(DepartmentRecipient), recipient);

            EnsureChildControls();

            var departmentRecipient = (DepartmentRecipient)recipient;
            this.Recipient = departmentRecipient;

            Text = departmentRecipient.Name;
            Description = departmentRecipient.Path;
        }
    }
}
