/*
 * Base page for the administration screens: it checks the session on load, picks the request
 * culture from the signed-in user, and hands out workflow engine services. Service lookups go
 * first to a container owned by the page, which registers the page itself as the UI and
 * control-loader service along with the engine, and then fall back to the engine as an
 * IServiceProvider. Each service property fetches its service on first use and keeps it in a field
 * for the rest of the request. Error messages become alert scripts, registered through
 * ScriptManager when the page has one and through ClientScript otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.ComponentModel.Design;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class AdministrationPage : SequencePageBase, IServiceProviderEx, IControlLoaderService, IUIService
    {
        #region Fields

        /// <summary>
        /// Created on the first access of ServiceContainer. It holds only what this page registers;
        /// everything else comes from the engine.
        /// </summary>
        private ServiceContainer serviceContainer;

        /// <summary>
        /// Per-page caches for the service properties below; a null result is fetched again on the
        /// next access.
        /// </summary>
        private IAdministrationService adminService;
        private IWorkflowDesignService designService;
        private IWorkflowDefinitionService definitionService;
        private IWorkflowExecutionService executionService;

        private IObsService obsService;
        private IObsService3 obsService3;
        private IObsInternalService obsInternalService;

        private IAuthorizationService authorizationService;

        #endregion

        #region Properties

        public IWorkflowEngine Engine
        {
            get { return SelleZo.Sequence.Web.WorkflowEngineHttpModule.Engine; }
        }

        /// <summary>
        /// Built lazily so the page can register itself: components that ask for IUIService or
        /// IControlLoaderService receive this page, and IWorkflowEngine resolves to the shared
        /// engine.
        /// </summary>
        protected ServiceContainer ServiceContainer
        {
            get
            {
                if (serviceContainer == null)
                {
                    serviceContainer = new ServiceContainer();
                    serviceContainer.AddService(typeof(IUIService), this);
                    serviceContainer.AddService(typeof(IControlLoaderService), this);
                    serviceContainer.AddService(typeof(IWorkflowEngine), Engine);
                }

                return serviceContainer;
            }
        }

        public IAdministrationService AdministrationService
        {
            get
            {
                if (this.adminService == null)
                {
                    this.adminService = WorkflowElementHelper.AdministrationService;
                }
                return this.adminService;	
            }
        }

        public IWorkflowDesignService DesignService
        {
            get
            {
                if (this.designService == null)
                {
                    this.designService = WorkflowElementHelper.DesignService;
                }
                return this.designService; 
            }
        }

        public IWorkflowDefinitionService DefinitionService
        {
            get
            {
                if (this.definitionService == null)
                {
                    this.definitionService = WorkflowElementHelper.DefinitionService;
                }
                return this.definitionService; 
            }
        }

        public IWorkflowExecutionService ExecutionService
        {
            get
            {
                if (this.executionService == null)
                {
                    this.executionService = WorkflowElementHelper.ExecutionService;
                }
                return this.executionService; 
            }
        }

        public IObsService ObsService
        {
            get
            {
                if (this.obsService == null)
                {
                    this.obsService = WorkflowElementHelper.obsService;
                }
                return obsService; 
            }
        }

        public IObsService3 ObsService3
        {
            get
            {
                if (this.obsService3 == null)
                {
                    this.obsService3 = WorkflowElementHelper.ObsService3;
                }
                return obsService3;
            }
        }

        /// <summary>
        /// Unlike the sibling properties, this resolves through GetService, so the container is
        /// tried first and then the engine.
        /// </summary>
        internal IObsInternalService ObsInternalService
        {
            get
            {
                if (this.obsInternalService == null)
                {
                    this.obsInternalService = GetService<IObsInternalService>();
                }
                return obsInternalService;
            }
        }

        public IAuthorizationService AuthorizationService
        {
            get
            {
                if (this.authorizationService == null)
                {
                    this.authorizationService = WorkflowElementHelper.AuthorizationService;
                }
                return this.authorizationService;
            }
        }

        /// <summary>
        /// Asked of the engine on every access and not cached; it may be null, which
        /// InitializeCulture and the secured pages check for.
        /// </summary>
        public AuthenticatedUser CurrentUser
        {
            get
            {
                return Engine.GetCurrentUser();
            }
        }

        #endregion

        #region Methods

        public void RestartEngine()
        {
            WorkflowElementHelper.RestartEngine();
        }

        /// <summary>
        /// A session without an "AuthenticatedUser" entry is redirected to the page path stored in
        /// the application value "Main.aspx"; Response.Redirect ends the response there.
        /// </summary>
        public virtual void ValidateSession()
        {
            if (this.Session["AuthenticatedUser"] == null)
            {
                Response.Redirect("~/" + Application["Main.aspx"].ToString());
            }
        }

        /// <summary>
        /// Returns "Ltr" only when Ltr is exactly true and "Rtl" for any other value. It reads
        /// CurrentUser without a null check, so it needs a signed-in user.
        /// </summary>
        protected internal virtual string Direction
        {
            get
            {
                if (this.CurrentUser.CurrentUserInfo.Ltr == true)
                {
                    return "Ltr";
                }
                else
                {
                    return "Rtl";
                }
            }
        }

        #endregion

        #region IServiceProviderEx Members

        /// <summary>
        /// Returns default(T) when no provider has the service; a service of an incompatible type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public T GetService<T>()
        {
            object service = GetService(typeof(T));
            if (service != null)
            {
                return (T)service;
            }
            return default(T);
        }

        /// <summary>
        /// The container is asked first and the engine second, so a service registered in the
        /// container shadows the engine's own one.
        /// </summary>
        public virtual object GetService(Type serviceType)
        {
            object service = ServiceContainer.GetService(serviceType);

            if (service == null)
            {
                service = ((IServiceProvider)Engine).GetService(serviceType);
            }

            return service;
        }

        #endregion

        #region IUIService Members

        /// <summary>
        /// All three ShowError overloads end in the private ShowError; the exception-only overload
        /// uses ex.Message as the text.
        /// </summary>
        void IUIService.ShowError(Exception ex)
        {
            ShowError(ex, ex.Message);
        }

        void IUIService.ShowError(string message)
        {
            ShowError(null, message);
        }

        void IUIService.ShowError(Exception ex, string message)
        {
            ShowError(ex, message);
        }

        /// <summary>
        /// Routes to the protected ShowError(string), so a message is shown as the same alert as an
        /// error.
        /// </summary>
        void IUIService.ShowMessage(string message)
        {
            ShowError(message);
        }

        /// <summary>
        /// Throws UnauthorizedAccessException and does no redirect here; the exception travels to
        /// the caller.
        /// </summary>
        void IUIService.RedirectToAccessDeniedPage()
        {
            throw new UnauthorizedAccessException();
        }

        #endregion

        /// <summary>
        /// The session check runs before base.OnLoad raises the Load event, so the Load handlers of
        /// derived pages never run for a redirected request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            ValidateSession();
            base.OnLoad(e);
        }

        /// <summary>
        /// Keeps only a fixed set of cultures: exactly he-IL, en-GB or en-US, or any culture whose
        /// language is fr, nl, es or pt. For example, fr-CA is kept, while en-AU and de-DE fall
        /// back to en-GB. With no current user, nothing is set.
        /// </summary>
        protected override void InitializeCulture()
        {
            AuthenticatedUser user = CurrentUser;
            if (user != null)
            {
                CultureInfo culture = user.OriginalUserInfo.Culture;
                if (!culture.Name.Equals("he-IL") && !culture.Name.Equals("en-GB")
                    && !culture.Name.Equals("en-US") && !culture.TwoLetterISOLanguageName.Equals("fr")
                    && !culture.TwoLetterISOLanguageName.Equals("nl") && !culture.TwoLetterISOLanguageName.Equals("es")
                    && !culture.TwoLetterISOLanguageName.Equals("pt")) 
                {
                    culture = GlobalizationInfo.CreateCulture("en-GB");
                }

                // The chosen culture is passed as both arguments.
                GlobalizationContext.Create(culture, culture);
            }
        }
        
        /// <summary>
        /// The script key is the message's hash, so the same text registered twice in one request
        /// shows once. The alert is delayed 100 ms through setTimeout, and the message goes through
        /// EncloseJsValueString before it is placed in the script.
        /// </summary>
        private void ShowError(Exception ex, string message)
        {
            if (ScriptManager.GetCurrent(this) != null)
                ScriptManager.RegisterStartupScript(this, typeof(Control), message.GetHashCode().ToString(CultureInfo.InvariantCulture), string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", message.EncloseJsValueString()), true);
            else
                ClientScript.RegisterStartupScript(typeof(Page), message.GetHashCode().ToString(CultureInfo.InvariantCulture), string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", message.EncloseJsValueString()), true);
        }

        /// <summary>
        /// Uses the fixed key "error message", so only the first call in a request registers an
        /// alert and the script manager ignores later ones. The text is JavaScript-encoded with
        /// AntiXss before it goes inside the quotes.
        /// </summary>
        protected void ShowError(string message)
        {
            StringBuilder script = new StringBuilder();
            script.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            script.AppendFormat("alert(\"{0}\");\n", AntiXss.JavaScriptEncode(message, false));
            script.Append("//-->\n</script>\n");

            if (ScriptManager.GetCurrent(this) != null)
                ScriptManager.RegisterStartupScript(this, typeof(Page), "error message", script.ToString(), false);
            else
                ClientScript.RegisterStartupScript(typeof(Page), "error message", script.ToString());
        }

        /// <summary>
        /// Strips one leading "a" and converts the rest: "a12" gives 12, "7" gives 7, and a bare
        /// "a" gives 8. Non-numeric text makes Convert.ToInt32 throw FormatException, and a null
        /// argument throws on StartsWith.
        /// </summary>
        protected int GetGroupId(string groupId)
        {
            if (groupId.StartsWith("a"))
            {
                groupId = groupId.Remove(0, 1);
                if (groupId.Length == 0)
                {
                    return 8;
                }
            }

            return Convert.ToInt32(groupId);
        }

        #region IControlLoaderService Members

        /// <summary>
        /// Declares a script variable, named after the control's ID, that holds the control's element.
        /// </summary>
        protected void RegisterControlOnClient(Control c)
        {
            SelleZo.Sequence.Design.Web.UI.UIExtensions.RegisterControlOnClient(this, c);
        }

        /// <summary>
        /// Same as the instance overload, but the caller supplies the owner control, so it can be
        /// used from static code.
        /// </summary>
        protected static void RegisterControlOnClient(Control owner, Control c)
        {
            SelleZo.Sequence.Design.Web.UI.UIExtensions.RegisterControlOnClient(owner, c);
        }

        /// <summary>
        /// Shows the error page with the message, as a refused access does.
        /// </summary>
        protected void RedirectToErrorPage(string message)
        {
            // Server.Transfer hands the request to the error page and ends this page's execution;
            // the message travels URL-encoded in errorMessage.
            string pagePath = VirtualPathUtility.ToAbsolute("~/Error/Custom_Error.aspx");
            Server.Transfer(pagePath + "?errorMessage=" + Server.UrlEncode(message));
        }

        /// <summary>
        /// Both loader members forward to the page's own LoadControl, so controls loaded through
        /// the service are created in this page's context.
        /// </summary>
        Control IControlLoaderService.LoadControl(string virtualPath)
        {
            return base.LoadControl(virtualPath);
        }

        Control IControlLoaderService.LoadControl(Type t, object[] parameters)
        {
            return base.LoadControl(t, parameters);
        }

        #endregion
    }
}
