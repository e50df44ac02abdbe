/*
 * Base for pages that show the SecurityRoles control for one access control module on a workflow
 * space. Subclasses supply the module id, assignments URL template, component name and four texts.
 * CreateChildControls loads the control and passes it the ids and template, OnPreRender passes the
 * texts on the first request, and subclasses must add Roles to their own control tree.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public abstract class SecurityRolesBasePage : WorkflowSpacePage
    {
        /// <summary>
        /// Null until CreateChildControls has run, so subclasses read it only after calling the
        /// base method.
        /// </summary>
        protected SecurityRoles Roles { get; private set; }
        
        protected abstract Guid ModuleId { get; }

        protected abstract string ModuleAssignmentsUrl { get; }

        protected abstract string ComponentName { get; }

        protected abstract string WizardTitle { get; }

        protected abstract string ContentTitle { get; }

        protected abstract string ContentHint { get; }

        protected abstract string ContentNote { get; }
        
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Ids and the URL template are set on every request, since the control reads them on
            // postbacks as well.
            Roles = LoadControl("~/Web/UI/Security/SecurityRoles.ascx") as SecurityRoles;
            Roles.ModuleId = ModuleId;
            Roles.ModuleAssignmentsUrl = ModuleAssignmentsUrl;
            Roles.ComponentName = ComponentName;
            Roles.WorkflowSpaceId = WorkflowSpaceId;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Texts are passed only on the first request.
            if (!IsPostBack)
            {
                Roles.WizardTitle = WizardTitle;
                Roles.ContentTitle = ContentTitle;
                Roles.ContentHint = ContentHint;
                Roles.ContentNote = ContentNote;
            }
        }
    }
}
