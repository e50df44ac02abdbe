/*
 * Gates administration pages in PreInit: the page sets its refusal message, asks IsAccessAllowed,
 * and on refusal transfers to the custom error page with that message. The base rule admits
 * administrators and developers. The Active Directory page narrows this to administrators and uses
 * a fixed message.
 */
using System;
using System.Web;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class ActiveDirectorySecuredPage : AdministrationSecuredPage
    {
        /// <summary>
        /// Developers, whom the base rule admits, are refused here.
        /// </summary>
        protected override bool IsAccessAllowed()
        {
            return (CurrentUser != null && CurrentUser.IsAdministrator);
        }

        protected override void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = "You don't have sufficient permissions to access active directory settings.";
        }
    }

    public class AdministrationSecuredPage : AdministrationPage
    {
        private string permissionViolationMessage;

        protected string PermissionViolationMessage
        {
            get { return permissionViolationMessage; }
            set { permissionViolationMessage = value; }
        }

        /// <summary>
        /// The message is set before the check because the transfer reads it. A null CurrentUser is
        /// refused, so anonymous requests go to the error page, and Server.Transfer ends the page
        /// before Init runs.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            InitializePermissionViolationMessage();
            if (!IsAccessAllowed())
            {
                RedirectToErrorPageWhenNoSufficientPermissions();
            }
        }

        protected virtual void RedirectToErrorPageWhenNoSufficientPermissions()
        {
            string pagePath = VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx");
            Server.Transfer(pagePath + "?errorMessage=" + Server.UrlEncode(PermissionViolationMessage));
        }

        /// <summary>
        /// The default rule; derived pages override it to narrow or widen access.
        /// </summary>
        protected virtual bool IsAccessAllowed()
        {
            return (CurrentUser != null && (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper));
        }

        protected virtual void InitializePermissionViolationMessage()
        {
            PermissionViolationMessage = GetPermissionViolationMessage();
        }

        /// <summary>
        /// The message of the error page when access is refused; pages name their own (the debugger pages do).
        /// </summary>
        protected virtual string GetPermissionViolationMessage()
        {
            return Rs.ExNoPermissionsAccessPage;
        }

        /// <summary>
        /// Makes the same test as the default IsAccessAllowed but cannot be overridden, so it stays
        /// true for administrators and developers whatever the page's own rule is.
        /// </summary>
        protected bool IsAdminOrDeveloper()
        {
            return CurrentUser != null && (CurrentUser.IsAdministrator || CurrentUser.IsDeveloper);
        }

        /// <summary>
        /// Whether the signed-in user holds the given design-time permissions on the workflow element.
        /// </summary>
        protected bool HasDesignTimePermissions(WorkflowElement workflowElement, params SelleZo.Sequence.Security.AccessControl.AuthorizedActionQualifiedName[] permissionActions)
        {
            // The design service is taken from the engine through GetServiceWithCheck rather than
            // from the cached DesignService property, and the decision is left to
            // CheckDesignTimePermissions.
            var designService = SelleZo.Sequence.Runtime.WorkflowEngineExtensions.GetServiceWithCheck<SelleZo.Sequence.Runtime.IWorkflowDesignService>(Engine);
            return designService.CheckDesignTimePermissions(workflowElement, permissionActions);
        }

        /// <summary>
        /// Sends a refused user to the error page (pages that know their subject late check again with it).
        /// </summary>
        protected void EnsurePermissions()
        {
            if (!IsAccessAllowed())
            {
                RedirectToErrorPageWhenNoSufficientPermissions();
            }
        }
    }
}
