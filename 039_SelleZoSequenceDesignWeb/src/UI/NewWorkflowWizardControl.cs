/*
 * Code-behind for a new-workflow form whose only logic is a server validator that rejects a name
 * already taken by a workflow space.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Services.Common;
using SelleZo.Sequence.Utility;
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Design.Resources;
using SelleZo.Sequence.Bidi;
using SelleZo.Sequence.Localization;
using SelleZo.Sequence.Web.UI.Resources;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class NewWorkflowWizardControl : SequenceUserControl
    {
        protected TextBox txtWorkflowName;
        protected CustomValidator CustomValidatorExistingWorkflowName;
        protected TextBox txtWorkflowAlias;
        protected TextBox txtWorkflowDescription;
        protected Panel PermissionTypePanel;
        protected RadRadioButtonList PermissionTypesRadioList;

        /// <summary>
        /// The name is valid only when the definition service exists and no workflow space has the
        /// same name, compared case-insensitively under the invariant culture, so "Sales" clashes
        /// with "SALES". Any exception during the lookup marks the name invalid instead of reaching
        /// the page.
        /// </summary>
        protected void ValidateExistingWorkflowName(Object source, ServerValidateEventArgs args)
        {
            try
            {
                IWorkflowDefinitionService service = GetService<IWorkflowDefinitionService>();
                args.IsValid = service != null &&
                    Enumerable.FirstOrDefault(service.WorkflowSpaces, delegate(WorkflowSpace ws) { return String.Equals(ws.Name, txtWorkflowName.Text, StringComparison.InvariantCultureIgnoreCase); }) == null;
            }
            catch (Exception)
            {
                args.IsValid = false;
            }
        }
    }
}
