/*
 * Sets up the designer window for a markup form view template and connects it to the browser-side
 * form designer. On load it looks at the active child window. It adds a web-service proxy for the
 * document or frame window, and for the document window it writes a script that assigns a JSON
 * setup object to $.formDesignerSetup. Building that object first makes sure a design surface for
 * this template is cached, using a factory that fills a service container picked by compatibility
 * level. One edit-permission check sets the read-only flag sent to the client, the property grid
 * and the data model toolbox.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web;
using System.Web.Routing;
using System.Web.UI;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Forms.Design.Services;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.UXStudio.DesignerOption;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.UXStudio.Views.AspMarkup.Services;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence;
using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    /// <summary>
    /// Represents the view for an AspMarkupFormViewTemplate.
    /// </summary>
    public class AspMarkupFormViewTemplateWindowView : ComponentDesignerWindowView<AspMarkupFormViewTemplate>
    {
        /// <summary>
        /// Value returned by the Window override, so OnLoad reads ActiveWindow through this field.
        /// </summary>
        protected ApplicationWindow ApplicationWindow;
        protected FrameWindow FrameWindow;

        /// <summary>
        /// A static constructor runs once, before the type is first used, so the toolbox services
        /// are registered before any instance builds a container that includes
        /// AspMarkupToolboxServiceProvider.
        /// </summary>
        static AspMarkupFormViewTemplateWindowView()
        {
            AspMarkupToolboxServiceProvider.RegisterServices();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AspMarkupFormViewTemplateWindowView"/> class.
        /// </summary>
        public AspMarkupFormViewTemplateWindowView()
        {
        }

        /// <summary>
        /// Gets the application window control.
        /// </summary>
        /// <value>The application window.</value>
        public override ApplicationWindow Window { get { return ApplicationWindow; } }

        /// <summary>
        /// Overrides <see cref="Control.OnLoad(EventArgs)"/>.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first, so Window and its active window are ready before they are
            // inspected below.
            base.OnLoad(e);

            // Ensure that the correct service reference is registered
            if (Window.ActiveWindow != null && Window.ActiveWindow.ID == "DocumentWindow")
            {
                ServiceReference service = new ServiceReference("~/Web/UI/UXStudio/Views/FormBuilderService.asmx");
                // Adding a ServiceReference to the page's ScriptManager makes it emit a client
                // proxy, so browser script can call this asmx service.
                ScriptManager.GetCurrent(Page).Services.Add(service);
            }

            // Independent of the check above: only one branch can match, because the same ID is
            // compared against two different values.
            if (Window.ActiveWindow != null && Window.ActiveWindow.ID == "FrameWindow")
            {
                ServiceReference service = new ServiceReference("~/Web/UI/UXStudio/DataModel/UIGenerationService.asmx");
                ScriptManager.GetCurrent(Page).Services.Add(service);
            }

            Window window = Window.ActiveWindow;
            // Unlike the two checks above, this one compares the window's Name, not its ID.
            if (window != null && window.Name == "DocumentWindow")
            {
                // Register the required client scripts
                Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterDesignSurface", "$.formDesignerSetup = " + GetDesignSurfaceSetupClientScriptBlock(), true);
            }
        }


        private string GetOrCreateFormDesignSurface()
        {
            // The "N" format writes the GUID as 32 hex digits without hyphens, so the id fits in a
            // query string and serves as the cache key.
            string designSurfaceId = GuidUtil.StringToGuid(Host.ComponentQuery).ToString("N");

            // The lambda only supplies the services a new surface needs; the returned id is what
            // the client later sends back as designSurfaceId.
            FormDesignSurfaceManagerCache.GetOrCreateDesignSurface(
                            designSurfaceId,
                            SequencePage.CurrentUser.UserId,
                            () => {
                                ServiceContainer serviceContainer = new ServiceContainer(Host.GetService<IWorkflowEngine>());

                                // The level is read once, so the settings, UI generation metadata
                                // and snippet list registered below all match the same version.
                                FormViewTemplateCompatibilityLevel compatibility = Component.CompatibilityLevel;

                                serviceContainer.AddService(typeof(IFormDesignerEnvironmentSettings), FormDesignerEnvironmentSettings.GetSettings(compatibility));
                                serviceContainer.AddService(typeof(FormDocumentLoader), new AspMarkupFormDesignerLoader());
                                // The resolution services are passed through from the host, so the
                                // surface finds root and child components the same way the host
                                // does.
                                serviceContainer.AddService(typeof(IRootComponentResolutionService), Host.GetService<IRootComponentResolutionService>());
                                serviceContainer.AddService(typeof(IComponentResolutionService), Host.GetService<IComponentResolutionService>());
                                serviceContainer.AddService(typeof(IUIGenerationMetadataProvider), UIGenerationMetadataProviderFactory.GetProvider(compatibility));
                                serviceContainer.AddService(typeof(IToolboxServiceProvider), new AspMarkupToolboxServiceProvider());
                                serviceContainer.AddService(typeof(IDesignTimeDataModelProvider), new AspMarkupDesignTimeDataModelProvider());
                                serviceContainer.AddService(typeof(IFormDesignerOptionService), new FormDesignerOptionServiceAccessor());
                                serviceContainer.AddService(typeof(DesignTimePageBuilder), new AspMarkupDesignTimePageBuilder());
                                serviceContainer.AddService(typeof(IUrlResolutionServiceProvider), HttpHostedUrlResolutionServiceProvider.Instance);
                                serviceContainer.AddService(typeof(SelleZo.Sequence.Design.Web.UI.CodeEditor.ISnippetListService), AspMarkupSnippetListService.GetSnippetListService(compatibility));
                                return serviceContainer;
                            }
                            );

            return designSurfaceId;
        }

        private string GetDesignSurfaceSetupClientScriptBlock()
        {
            // This runs before the payload is built, so the surface the client is told about
            // already exists in the cache.
            string designSurfaceId = GetOrCreateFormDesignSurface();

            Dictionary<string, object> args = new Dictionary<string, object>();
            args["baseQuery"] = Host.ComponentQuery;
            args["designSurfaceId"] = designSurfaceId;
            args["viewName"] = Component.Name;
            args["formName"] = Component.FormTemplate.Form.Name;
            // The enum is sent by name, so the client gets a string such as "V7" rather than a
            // number.
            args["compatibility"] = ((FormViewTemplate)Component).CompatibilityLevel.ToString();
            // The initial setup always sends an empty etag.
            args["etag"] = "";
            args["appUrl"] = Page.ResolveUrl("~/");
            args["formDesignerUrl"] = Page.ResolveUrl("~/Web/UI/UXStudio/");
            args["isReadOnly"] = IsReadOnly();
            // True only when the query string value is exactly "1"; a missing value or "true"
            // gives false.
            args["debugMode"] = Request.QueryString["__ds__debugMode"] == "1";

            args["designerOptions"] = new FormDesignerOptionServiceAccessor().Options;

            System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The dictionary becomes a JSON object literal with these keys, for example
            // {"baseQuery":"…","isReadOnly":false,…}, and it is placed directly after
            // "$.formDesignerSetup = ".
            return jsSerializer.Serialize(args);
        }

        private bool IsReadOnly()
        {
            // Read-only means the current user lacks the Edit design-time permission on this
            // component; the check runs again on every call.
            return !WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>().CheckDesignTimePermissions((WorkflowElement)Component, WorkflowDesignTimeAuthorizedActions.Edit);
        }

        /// <summary>
        /// Pushes the same permission result into the property grid before it renders, so the grid
        /// matches the client flag.
        /// </summary>
        protected void OnMarkupPropertyGridPreRender(object sender, EventArgs e)
        {
            (sender as MarkupPropertyGrid).IsReadOnly = IsReadOnly();

        }

        /// <summary>
        /// Gives the data model toolbox the same read-only state before it renders.
        /// </summary>
        protected void OnDataModelToolboxPreRender(object sender, EventArgs e)
        {
            (sender as DataModelToolbox).IsReadOnly = IsReadOnly();
        }
    }
}
