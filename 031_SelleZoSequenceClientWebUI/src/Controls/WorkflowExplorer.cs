/*
 * Hosts a workflow explorer application inside an ASP.NET page. The application is created lazily
 * from ConfigName, and its root view becomes this control's only child. Its state moves between
 * requests in control state: SaveControlState stores what the application returns, and
 * LoadControlState keeps it until CreateChildControls restores it. Without saved state, the
 * display mode is read from the query string instead. When a workflow instance loads, a
 * globalization context is built from the workflow's default cultures and kept until page unload,
 * when it is disposed.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Globalization;
using W = SelleZo.Sequence;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public class WorkflowExplorer : Control, INamingContainer
    {
        private GlobalizationContext globalizationContext;
        private IWorkflowExplorer application;

        private object[] savedState;

        public IWorkflowExplorer Application
        {
            get
            {
                EnsureChildControls();
                return application;
            }
        }

        public WorkflowController Controller
        {
            get
            {
                EnsureChildControls();
                return application.RootController;
            }
        }

        public IWorkflowExplorerUIView View
        {
            get
            {
                EnsureChildControls();
                return application.RootView;
            }
        }

        public string Title
        {
            get
            {
                EnsureChildControls();
                // A null view title is returned as an empty string.
                return application.RootView.Title ?? string.Empty;
            }
        }

        public string ConfigName
        {
            get { return ViewState.Get<string>("ConfigName"); }
            set { ViewState.Set<string>("ConfigName", value); }
        }

        public bool IsFrame
        {
            get
            {
                // An explicit view state value wins; otherwise _weIsFrame from the query string is
                // parsed, with false as the fallback.
                var o = ViewState["IsFrame"];
                if (o == null)
                {
                    this.Context.Request.QueryString.TryGetBoolean("_weIsFrame", false, out bool value);
                    return value;
                }
                return (bool)o;
            }
            set { ViewState.Set<bool>("IsFrame", value); }
        }

        public WorkflowExplorerDisplayMode DisplayMode
        {
            get
            {
                // This calls EnsureApplication rather than EnsureChildControls, so reading or
                // setting the mode neither builds the view nor applies saved state.
                EnsureApplication();
                return application.DisplayMode;
            }
            set
            {
                EnsureApplication();
                application.DisplayMode = value;
            }
        }

        private WorkflowExplorerDisplayMode InitialDisplayMode
        {
            get
            {
                // Either query key equal to diagram, ignoring case, selects Diagram. Because
                // EnsureApplication assigns application before reading this, the next branch
                // returns the mode the application was created with.
                if (string.Compare(Context.Request.QueryString["DisplayMode"], "diagram", true) == 0 ||
                    string.Compare(Context.Request.QueryString["_weDisplayMode"], "diagram", true) == 0)
                {
                    return WorkflowExplorerDisplayMode.Diagram;
                }

                if (application != null)
                {
                    return application.DisplayMode;
                }

                return WorkflowExplorerDisplayMode.Normal;
            }
        }

        public void Navigate(W.IWorkflowRequest workflowRequest)
        {
            EnsureChildControls();

            application.ProcessRequest(workflowRequest);
        }

        public void NavigateToView(string viewName, W.IWorkflowRequest workflowRequest)
        {
            EnsureChildControls();

            application.ProcessView(viewName, workflowRequest);
        }

        protected override void OnInit(EventArgs e)
        {
            // Registering here is what makes the page call SaveControlState and LoadControlState
            // for this control.
            Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Children are built here at the latest, after control state has loaded on postback; a
            // public member used before control state loads would build them without savedState.
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            EnsureApplication();

            // Earlier children are removed so the root view ends up as the only child.
            Controls.Clear();
            var view = application.RootView;

            // The frame flag is pushed into the view before the view joins the control tree.
            view.IsFrame = IsFrame;
            Controls.Add((Control)view);

            if (savedState != null)
            {
                // On postback, the saved application state is restored together with the raw
                // values of the current request.
                application.RestoreApplicationState(savedState, new HttpWorkflowRequest(this.Context).RawValues);
            }
            else
            {
                // When there is no control state, the query string alone decides the display mode.
                ConfigureApplication();
            }
        }

        protected override void LoadControlState(object state)
        {
            // Anything other than an object array leaves savedState null, which sends
            // CreateChildControls down the configure path.
            savedState = state as object[];
        }

        protected override object SaveControlState()
        {
            // Null is saved when no application was created during this request.
            if (application != null)
            {
                return application.SaveApplicationState();
            }
            return null;
        }

        private void EnsureApplication()
        {
            if (application == null)
            {
                application = AspWorkflowExplorerApplication.CreateApplication(this.ConfigName);
                // The handler is subscribed once, at creation, so every later instance load runs
                // culture setup again.
                application.RootController.WorkflowInstanceLoaded += OnWorkflowInstanceLoaded;
                application.DisplayMode = InitialDisplayMode;
            }
        }

        private void OnWorkflowInstanceLoaded(object sender, EventArgs e)
        {
            var controller = (WorkflowController)sender;

            // Culture is set only when the controller actually holds an instance.
            if (controller.WorkflowInstance != null)
                InitializeCulture(controller.WorkflowInstance.Workflow);
        }

        private void InitializeCulture(W.Workflow workflow)
        {
            globalizationContext = GlobalizationContext.Create
                (workflow.DefaultCulture, LocalizationContext.Create(workflow.DefaultUICulture));

            // Disposal is tied to page unload so the context lasts for the rest of the request.
            if (Page != null)
                Page.Unload += OnPageUnload;
        }

        private void OnPageUnload(object sender, EventArgs e)
        {
            // The null check and the reset mean a stored context is disposed at most once.
            if (globalizationContext != null)
            {
                ((IDisposable)globalizationContext).Dispose();
                globalizationContext = null;
            }
        }

        private void ConfigureApplication()
        {
            // _weDisplayMode takes precedence over DisplayMode, and any present value other than
            // diagram forces Normal. For example, with _weDisplayMode=list and
            // DisplayMode=diagram, InitialDisplayMode picks Diagram but this code then sets
            // Normal. If neither key is present, the mode is left as it is.
            var mode = Context.Request.QueryString["_weDisplayMode"];
            if (mode == null)
            {
                mode = Context.Request.QueryString["DisplayMode"];
            }

            if (mode != null)
            {
                this.application.DisplayMode = string.Compare(mode, "diagram", true) == 0
                    ? WorkflowExplorerDisplayMode.Diagram
                    : WorkflowExplorerDisplayMode.Normal;
            }
        }
    }
}
