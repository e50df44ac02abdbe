/*
 * Shows an ObsRoleRecipient read-only as the title of its organization role, looked up by name
 * through the OBS service.
 */
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using static SelleZo.Sequence.Workflow;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public class ReadonlyObsRoleRecipientEditor : ReadonlyRecipientEditor
    {
        public override void SetRecipient(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ObsRoleRecipient), recipient);

            EnsureChildControls();

            var obsRoleRecipient = (ObsRoleRecipient)recipient;
            this.Recipient = obsRoleRecipient;

            // An empty role name leaves the text as it was.
            if (!string.IsNullOrEmpty(obsRoleRecipient.RecipientOrganizationRoleName))
            {
                var organizationRole = GetService<IObsService3>().GetOrganizationRoleByName(obsRoleRecipient.RecipientOrganizationRoleName);

                if (organizationRole != null)
                {
                    Text = organizationRole.RoleTitle;
                }
                else
                {
                    // An unknown role name is shown between question marks, so "Manager" becomes
                    // "?Manager?".
                    Text = "?" + obsRoleRecipient.RecipientOrganizationRoleName + "?";
                }
            }
        }
    }
}
