/*
 * Base page that checks access before anything else runs. OnPreInit calls EnsurePermissions, which
 * asks the overridable IsAccessAllowed. When access is refused, it sends the user to the custom
 * error page with the text from GetPermissionViolationMessage. By default being logged in is
 * enough. Subclasses can tighten the check with IsAdminOrDeveloper or HasDesignTimePermissions.
 * The engine comes from WorkflowEngineHttpModule.
 */
using System;
using System.Web;
using Microsoft.Win32.SafeHandles;
using SelleZo.Sequence.CodeDom;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Design.Resources;
using SelleZo.Sequence.EventLogging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class SecuredSequencePageBase : SelleZo.Sequence.Web.UI.SequencePageBase
    {
        public IWorkflowEngine Engine
        {
            get
            {
                return WorkflowEngineHttpModule.Engine;
            }
        }

        /// <summary>
        /// Fetched from the engine on each access and not cached.
        /// </summary>
        public AuthenticatedUser CurrentUser
        {
            get
            {
                return this.Engine.GetCurrentUserWithCheck();
            }
        }

        protected virtual Boolean IsAccessAllowed()
        {
            return this.IsLoggedIn();
        }

        protected Boolean IsLoggedIn()
        {
            return this.CurrentUser != null;
        }

        protected Boolean IsAdminOrDeveloper()
        {
            var user = this.CurrentUser;
            return user != null && (user.IsAdministrator || user.IsDeveloper);
        }

        protected Boolean HasDesignTimePermissions(WorkflowElement workflowElement, params AuthorizedActionQualifiedName[] permissionActions)
        {
            var designService = this.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            return designService.CheckDesignTimePermissions(workflowElement, permissionActions);
        }

        protected virtual String GetPermissionViolationMessage()
        {
            return Rs.ExNoPermissionsAccessPage;
        }

        protected void RedirectToErrorPageWhenNoSufficientPermissions()
        {
            var message = GetPermissionViolationMessage();

            RedirectToErrorPage(message);
        }

        protected void RedirectToErrorPage(string message)
        {
            var url = this.GetErrorPageUrl(message);
            // Both calls end the current response, so nothing after EnsurePermissions runs for a
            // refused user. On the first request Server.Transfer runs the error page within the
            // same request; on a postback Response.Redirect sends the browser to it.
            if (this.IsPostBack == false)
            {
                this.Server.Transfer(url);
                return;
            }

            this.Response.Redirect(url);
        }

        protected String GetErrorPageUrl(String message)
        {
            // The message travels URL-encoded in the errorMessage query parameter of an absolute
            // path.
            return VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx") + "?errorMessage=" + AntiXss.UrlEncode(message);
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs during PreInit, before controls are initialized, so an IsAccessAllowed override
            // cannot rely on them.
            EnsurePermissions();
        }

        protected void EnsurePermissions()
        {
            if (IsAccessAllowed() == false)
            {
                this.RedirectToErrorPageWhenNoSufficientPermissions();
            }
        }
    }
}
