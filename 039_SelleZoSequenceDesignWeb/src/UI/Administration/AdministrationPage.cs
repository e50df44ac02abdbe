/*
 * Serves as the base page for administration screens. It fetches workflow services lazily from
 * WorkflowElementHelper and caches them in fields. It answers service lookups from its own
 * ServiceContainer first, then from Engine. It implements IUIService and IControlLoaderService by
 * forwarding to its own error-display and LoadControl members. During a request, InitializeCulture
 * picks a supported culture for the current user, OnLoad redirects requests that lack an
 * AuthenticatedUser before loading continues, and errors reach the browser as startup scripts that
 * call alert.
 */
namespace SelleZo.Sequence.Design.Web.UI.Administration
{
    using System;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Entities;
    using SelleZo.Sequence.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Administration;
    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Events;
    using SelleZo.Sequence.Specialized;
    using SelleZo.Sequence.Localization;
    using SelleZo.Sequence.Runtime;
    using System.Text;
    using System.Web.UI;
    using System.ComponentModel.Design;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Entities.Runtime;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Web.UI;
    using System.Web.Hosting;
    using System.Collections.Generic;
    using SelleZo.Sequence.Metadata.Localization;
    using SelleZo.Sequence.Events.Administration;
    using SelleZo.Sequence.Engine.Administration;
    using SelleZo.Sequence.Events.Participants;
    using SelleZo.Sequence.Web.UI.WebControls.Party;
    using SelleZo.Sequence.Policies;
    using SelleZo.Sequence.Entities.Policies;
    using SelleZo.Sequence.Security.Commands;
    using SelleZo.Sequence.Entities.Administration;
    using System.Web;
    using SelleZo.Sequence.Metadata;
    using SelleZo.Sequence.Exceptions;
    using SelleZo.Sequence.Monitoring;
    using SelleZo.Sequence.Monitoring.Runtime;
    using SelleZo.Sequence.Monitoring.Views;
    using SelleZo.Sequence.Entities.Views;
    using SelleZo.Sequence.Entities.DataStreams;
    using SelleZo.Sequence.Activities.DataStreams;
    using SelleZo.Sequence.Deployment;
    using System.Web.UI.HtmlControls;
    using System.Web.Script.Serialization;
    using SelleZo.Sequence.Activities.Participants;
    using SelleZo.Sequence.Security.AccessControl;
    using static SelleZo.Sequence.Workflow;
    using System.Diagnostics.CodeAnalysis;
    using SelleZo.Sequence.Web.Utility;
    using SelleZo.Sequence.Experiences;

    /// <summary>
    /// Represents the administration Page.
    /// </summary>
    public class AdministrationPage : SecuredSequencePageBase, IServiceProviderEx, IControlLoaderService, IUIService
    {
        /// <summary>
        /// Built on first read of the ServiceContainer property, never in a constructor, so code
        /// must go through that property rather than this field.
        /// </summary>
        private ServiceContainer serviceContainer;

        /// <summary>
        /// Each service field below is a per-page cache filled on first property read; null means
        /// "not fetched yet", so a source that returns null is asked again on every later read.
        /// </summary>
        private IAdministrationService adminService;

        private IWorkflowDesignService designService;

        private IWorkflowDefinitionService definitionService;

        private IWorkflowExecutionService executionService;

        private IObsService obsService;

        private IObsService3 obsService3;

        private IObsInternalService obsInternalService;

        private IAuthorizationService authorizationService;

        /// <summary>
        /// Gets the service container.
        /// </summary>
        /// <value>The service container.</value>
        protected ServiceContainer ServiceContainer
        {
            get
            {
                // The Engine registered here is the instance returned at first access; the
                // container keeps that object for the rest of the page's life.
                if (serviceContainer == null)
                {
                    serviceContainer = new ServiceContainer();

                    // Registering the page itself lets any component resolving IUIService or
                    // IControlLoaderService through this container reach the ShowError and
                    // LoadControl forwards below.
                    serviceContainer.AddService(typeof(IUIService), this);
                    serviceContainer.AddService(typeof(IControlLoaderService), this);
                    serviceContainer.AddService(typeof(IWorkflowEngine), Engine);
                }
                return serviceContainer;
            }
        }

        /// <summary>
        /// Gets the administration service.
        /// </summary>
        /// <value>The administration service.</value>
        public IAdministrationService AdministrationService
        {
            get
            {
                if (adminService == null)
                {
                    adminService = WorkflowElementHelper.AdministrationService;
                }
                return adminService;
            }
        }

        /// <summary>
        /// Gets the design service.
        /// </summary>
        /// <value>The design service.</value>
        public IWorkflowDesignService DesignService
        {
            get
            {
                if (designService == null)
                {
                    designService = WorkflowElementHelper.DesignService;
                }
                return designService;
            }
        }

        /// <summary>
        /// Gets the definition service.
        /// </summary>
        /// <value>The definition service.</value>
        public IWorkflowDefinitionService DefinitionService
        {
            get
            {
                if (definitionService == null)
                {
                    definitionService = WorkflowElementHelper.DefinitionService;
                }
                return definitionService;
            }
        }

        /// <summary>
        /// Gets the execution service.
        /// </summary>
        /// <value>The execution service.</value>
        public IWorkflowExecutionService ExecutionService
        {
            get
            {
                if (executionService == null)
                {
                    executionService = WorkflowElementHelper.ExecutionService;
                }
                return executionService;
            }
        }

        /// <summary>
        /// Gets the obs service.
        /// </summary>
        /// <value>The obs service.</value>
        public IObsService ObsService
        {
            get
            {
                if (obsService == null)
                {
                    obsService = WorkflowElementHelper.obsService;
                }
                return obsService;
            }
        }

        /// <summary>
        /// Gets the obs service3.
        /// </summary>
        /// <value>The obs service3.</value>
        public IObsService3 ObsService3
        {
            get
            {
                if (obsService3 == null)
                {
                    obsService3 = WorkflowElementHelper.ObsService3;
                }
                return obsService3;
            }
        }

        /// <summary>
        /// Gets the obs internal service.
        /// </summary>
        /// <value>The obs internal service.</value>
        internal IObsInternalService ObsInternalService
        {
            get
            {
                if (obsInternalService == null)
                {
                    // Unlike the other services, this one is resolved through this page's own
                    // GetService, so it comes from ServiceContainer first and from Engine only if
                    // the container has none.
                    obsInternalService = this.GetService<IObsInternalService>();
                }
                return obsInternalService;
            }
        }

        /// <summary>
        /// Gets the authorization service.
        /// </summary>
        /// <value>The authorization service.</value>
        public IAuthorizationService AuthorizationService
        {
            get
            {
                if (authorizationService == null)
                {
                    authorizationService = WorkflowElementHelper.AuthorizationService;
                }
                return authorizationService;
            }
        }

        /// <summary>
        /// Restarts the engine.
        /// </summary>
        public void RestartEngine()
        {
            WorkflowElementHelper.RestartEngine();
        }

        /// <summary>
        /// Validates the session status.
        /// </summary>
        public virtual void ValidateSession()
        {
            // Passes only when HttpContext.Items holds an AuthenticatedUser under
            // "AuthenticatedUser"; otherwise the browser is sent to the application-relative path
            // stored in Application["main.aspx"], and a missing entry there makes ToString throw
            // NullReferenceException.
            if (!(System.Web.HttpContext.Current.Items["AuthenticatedUser"] is AuthenticatedUser))
                Response.Redirect("~/" + Application["main.aspx"].ToString());
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <value>The direction.</value>
        protected internal virtual string Direction
        {
            get
            {
                // Any user whose Ltr flag is false gets "Rtl"; every other user gets "Ltr".
                if (!CurrentUser.CurrentUserInfo.Ltr)
                    return "Rtl";

                return "Ltr";
            }
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>()
        {
            // A null lookup yields default(T); a non-null object that is not a T makes the cast
            // throw InvalidCastException rather than return default.
            object service = GetService(typeof(T));
            if (service != null)
                return (T)service;
            return default(T);
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="serviceType">Type of the service.</param>
        /// <returns></returns>
        public virtual object GetService(Type serviceType)
        {
            // Container entries take precedence, so IUIService, IControlLoaderService and
            // IWorkflowEngine always come from here; Engine is asked only when the container
            // returns null.
            object service = ServiceContainer.GetService(serviceType);
            if (service == null)
                service = Engine.GetService(serviceType);
            return service;
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        void IUIService.ShowError(Exception ex)
        {
            ShowError(ex, ex.Message);
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="message">The message.</param>
        void IUIService.ShowError(string message)
        {
            ShowError(null, message);
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="message">The message.</param>
        void IUIService.ShowError(Exception ex, string message)
        {
            ShowError(ex, message);
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void IUIService.ShowMessage(string message)
        {
            // Messages go to the protected ShowError(string), which uses the fixed key "error
            // message", whereas the error overloads above use the hash-keyed private overload.
            ShowError(message);
        }

        /// <summary>
        /// Redirects to access denied page.
        /// </summary>
        void IUIService.RedirectToAccessDeniedPage()
        {
            // No redirect happens here; the exception is left for callers or the request pipeline
            // to handle.
            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Validation comes before base.OnLoad because Response.Redirect(string) ends the
            // response, so Load handlers never run for requests without an authenticated user.
            ValidateSession();
            base.OnLoad(e);
        }

        /// <summary>
        /// When overridden in a derived class, initializes the culture and user interface culture information for the current thread.
        /// </summary>
        protected override void InitializeCulture()
        {
            // ASP.NET calls this before Load, so culture is set even for requests OnLoad later
            // redirects; with no current user nothing is set. Example: fr-CA passes by its
            // language "fr", while en-AU and de-DE both fall back to en-GB, because "en" is
            // accepted only as en-GB or en-US.
            AuthenticatedUser currentUser = CurrentUser;

            if (currentUser != null)
            {
                // try to get culture from user info
                System.Globalization.CultureInfo cinfo = currentUser.OriginalUserInfo.Culture;

                // if there is no culture use default
                if (cinfo.Name != "he-IL"
                    && cinfo.Name != "en-GB" && cinfo.Name != "en-US"
                    && cinfo.TwoLetterISOLanguageName != "fr"
                    && cinfo.TwoLetterISOLanguageName != "nl"
                    && cinfo.TwoLetterISOLanguageName != "es"
                    && cinfo.TwoLetterISOLanguageName != "pt")
                {
                    cinfo = GlobalizationInfo.CreateCulture("en-GB");
                }

                // The same culture is used as both the formatting culture and the UI culture.
                GlobalizationContext.Create(cinfo, cinfo);
            }
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="message">The message.</param>
        private void ShowError(Exception ex, string message)
        {
            // When the page has a ScriptManager, the script goes through it so it also reaches the
            // client on partial postbacks. The key is the message's hash code, so the same message
            // registered twice in one request alerts once, while different messages each get their
            // own alert. A null message throws at GetHashCode.
            if (ScriptManager.GetCurrent(this) != null)
            {
                // EncloseJsValueString supplies the literal passed to alert, and the true argument
                // asks ASP.NET to add the script tags. The 100 ms setTimeout delays the alert.
                ScriptManager.RegisterStartupScript(this,
                    typeof(Control),
                    message.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture),
                    string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(message)),
                    true);
            }
            else
            {
                ClientScript.RegisterStartupScript(
                    typeof(Page),
                    message.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture),
                    string.Format("window.setTimeout(function() {{ alert({0}); }}, 100);", SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(message)),
                    true);
            }
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void ShowError(string message)
        {
            // Builds its own script tags, so the register calls pass false or omit the tag flag.
            // The text is JavaScript-encoded and placed inside double quotes.
            StringBuilder script = new StringBuilder();

            script.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
#pragma warning disable 618
            script.AppendFormat("alert(\"{0}\");\n", SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(message, false));
#pragma warning restore 618
            script.Append("//-->\n</script>\n");

            // Both paths use the fixed type and key pair Page and "error message", and ASP.NET
            // ignores a second registration with the same pair, so only the first message in a
            // request is shown.
            if (ScriptManager.GetCurrent(this) != null)
                ScriptManager.RegisterStartupScript(this, typeof(Page), "error message", script.ToString(), false);
            else
                ClientScript.RegisterStartupScript(typeof(Page), "error message", script.ToString());
        }

        /// <summary>
        /// Strips one leading "a" before parsing. For example, "a12" gives 12, "7" gives 7, and "a"
        /// alone gives 8. An empty or non-numeric string makes Convert.ToInt32 throw
        /// FormatException, and null fails earlier at StartsWith.
        /// </summary>
        protected int GetGroupId(string groupId)
        {
            if (groupId.StartsWith("a"))
            {
                groupId = groupId.Remove(0, 1);
                if (groupId.Length == 0)
                    return 8;
            }

            return Convert.ToInt32(groupId);
        }

        /// <summary>
        /// Uses an empty id, so in the fallback branch of the overload all such calls share one
        /// script key and only the first is registered.
        /// </summary>
        protected void RegisterStyleSheet(string path)
        {
            RegisterStyleSheet(path, string.Empty);
        }

        protected void RegisterStyleSheet(string virtualPath, string id)
        {
            // The href is the fingerprinted URL from UrlUtility.GetFingerprint, not virtualPath
            // itself.
            string fingerprintPath = UrlUtility.GetFingerprint(virtualPath);

            // A server-side head (runat="server") takes a real HtmlLink control; without one, the
            // link tag is emitted as a client script block keyed by id.
            if (Page.Header != null)
            {
                HtmlLink css = new HtmlLink();
                css.ID = id;
                css.Href = fingerprintPath;
                css.Attributes["rel"] = "stylesheet";
                css.Attributes["type"] = "text/css";
                Page.Header.Controls.Add(css);
            }
            else
            {
                ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), id, "<link href=\"" + fingerprintPath + "\" type=\"text/css\" rel=\"stylesheet\" />", false);
            }
        }

        #region IControlLoaderService Members

        /// <summary>
        /// Both members forward to the Page LoadControl overloads so services resolved from the
        /// container can create controls within this page.
        /// </summary>
        System.Web.UI.Control IControlLoaderService.LoadControl(string virtualPath)
        {
            return LoadControl(virtualPath);
        }

        System.Web.UI.Control IControlLoaderService.LoadControl(Type t, object[] parameters)
        {
            return LoadControl(t, parameters);
        }

        #endregion
    }

    /// <summary>
    /// Represents a asministration secured page
    /// </summary>
    public class AdministrationSecuredPage : AdministrationPage
    {
        /// <summary>
        /// Is access allowed.
        /// </summary>
        /// <returns></returns>
        protected override bool IsAccessAllowed()
        {
            // Access is granted only when the inherited IsAdminOrDeveloper check returns true.
            return IsAdminOrDeveloper();
        }
    }

}
