/*
 * Provides the dialog form of the workflow explorer: a panel with an optional header and a single
 * content region where the application places its views. Child controls and the region manager are
 * built during init from the model's Application, so DataContext must be set before then. At
 * render time the header is filled from the active view if it is a web dialog window, and hidden
 * otherwise; right-to-left layout is applied too. The explorer layout properties have fixed values
 * and their setters discard input.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Client.UI;
    using SelleZo.Sequence.Client.ViewModels;
    using SelleZo.Sequence.Client.Views;
    using SelleZo.Sequence.Client.Web.UI.Controls;
    using SelleZo.Sequence.Client.Web.Utils;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Client.Models;
    using SelleZo.Sequence.UI.Commands;


    public class WorkflowExplorerDialogView : System.Web.UI.Control, IWorkflowExplorerUIView
    {
        private Panel workflowExplorerPanel;
        private WorkflowExplorerDialogViewHeader headerPanel;
        private PanelRegionControl contentFrame;

        private IRegionManager regionManager;

        private WorkflowExplorerViewModel model;

        private bool showHeader;

        public WorkflowExplorerDialogView()
        {
        }

        public IRegionManager RegionManager
        {
            get
            {
                // Builds children on demand, so the first read also creates the region manager and
                // the content region.
                this.EnsureChildControls();
                return this.regionManager;
            }
        }

        public object DataContext 
        {
            get
            {
                return model; 
            }
            set
            {
                model = (WorkflowExplorerViewModel)value;
            }
        }

        public string Title
        {
            get
            {
                // Joins the dialog window's title, model.TitleSepartor and the model title when
                // both exist, e.g. "Approve", separator " - " and "Order 12" give "Approve - Order
                // 12". With no window, or an empty result, the model title is used alone.
                var title = (string)null;
                var window = this.DialogWindow;
                if (window != null)
                {
                    title = window.Title;
                    var windowTitle = model.Title; 
                    if (!string.IsNullOrEmpty(windowTitle))
                        title += model.TitleSepartor + windowTitle;
                }

                if (string.IsNullOrEmpty(title))
                    title = model.Title;

                return title;
            }
        }

        public bool ShowHeader 
        {
            get
            {
                var showHeaderParameter = false;
                // A "_weShowHeader" query value accepted by TryGetBoolean overrides the value set
                // in code.
                if (HttpContext.Current.Request.QueryString.TryGetBoolean("_weShowHeader", true, out showHeaderParameter))
                    return showHeaderParameter;
                return this.showHeader;
            }
            set
            {
                this.showHeader = value;
            }
        }   

        protected string ImagesLocaltion
        {
            get
            {
                return PathUtil.ThemePath + "WorkflowExplorer/Images/";
            }
        }

        private int WorkflowInstanceId
        {
            get
            {
                return this.ViewState.Get<int>("WorkflowInstanceId");
            }
            set
            {
                this.ViewState.Set("WorkflowInstanceId", value);
            }
        }

        private bool IsInitialized
        {
            get 
            {
                return this.ViewState.Get<bool>("IsInitialized");
            }
            set 
            {
                this.ViewState.Set("IsInitialized", value); 
            }
        }

        private bool IsRightToLeft
        {
            get
            {
                return GlobalizationInfo.Current.IsRightToLeft;
            }
        }

        private IWebDialogWindow DialogWindow
        {
            get
            {
                // Null when there is no active view or the active view is not a web dialog window.
                var result = (IWebDialogWindow)null;
                var activeView = this.model.Application.ActiveView;
                if (activeView != null)
                {
                    result = activeView.View as IWebDialogWindow;
                }
                return result;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Building children in OnInit, before view state loads, puts the content region in the
            // tree early enough to restore its state and take part in postbacks.
            EnsureChildControls();
        }
        
        protected override void CreateChildControls()
        {
            this.regionManager = new RegionManager(this.model.Application);
            // Controls.Clear makes a repeated call rebuild the tree instead of duplicating it;
            // each call also replaces the region manager.
            Controls.Clear();
            CreateControlHierarchy();
        }

        protected virtual void CreateControlHierarchy()
        {
            this.workflowExplorerPanel = new System.Web.UI.WebControls.Panel();
            this.Controls.Add(this.workflowExplorerPanel);

            // ShowHeader is read only when controls are built, so a later change neither adds nor
            // removes the header.
            if (this.ShowHeader)
            {
                this.headerPanel = new WorkflowExplorerDialogViewHeader(this);
                this.workflowExplorerPanel.Controls.Add(this.headerPanel);
            }

            this.contentFrame = new PanelRegionControl("Content", "ef", this.model.Application);
            {
                // A fixed ID keeps the content region's client ID the same across postbacks.
                this.contentFrame.ID = "ContentFrame";
            }
            this.regionManager.Add(this.contentFrame);
            this.workflowExplorerPanel.Controls.Add(this.contentFrame);
        }

        protected override void Render(HtmlTextWriter writer) 
        {
            EnsureChildControls();
            // Preparing just before render lets the header show the active view as it stands after
            // all events have run.
            PrepareControlForRendering();

            base.Render(writer);
        }
        
        protected virtual void PrepareControlForRendering()
        {
            if (this.IsRightToLeft)
            {
                this.workflowExplorerPanel.Attributes.Add("dir", "rtl");
            }
            this.workflowExplorerPanel.CssClass = "we";

            if (this.headerPanel != null)
            {
                var window = (IWebDialogWindow)null;
                var activeView = this.model.Application.ActiveView;
                if (activeView != null)
                {
                    window = activeView.View as IWebDialogWindow;
                }
                if (window == null)
                {
                    this.headerPanel.Visible = false;
                }
                else
                {
                    this.headerPanel.HeaderText = window.HeaderText;
                    
                    var headerImage = (string)null;

                    // Right-to-left layout prefers the RTL header image and falls back to the
                    // normal image when it is empty.
                    if (this.IsRightToLeft)
                    {
                        headerImage = window.HeaderRtlImage;
                    }

                    if (string.IsNullOrEmpty(headerImage))
                    {
                        headerImage = window.HeaderImage;
                    }
                    this.headerPanel.HeaderImage = headerImage;
                }
            }


            // The content region always gets the dialog class pair, whatever the direction.
            this.contentFrame.CssClass = "weContentFrame weContentFrameDialog";
        }


        /// <summary>
        /// The explorer layout properties below are fixed for the dialog form, and their setters
        /// discard any value.
        /// </summary>
        bool IWorkflowExplorerUIView.IsFrame
        {
            get
            {
                return true;
            }
            set
            {

            }
        }

        bool IWorkflowExplorerUIView.ShowSideBar
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        bool IWorkflowExplorerUIView.ShowTopBar
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        bool IWorkflowExplorerUIView.ShowToolBar
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        bool IWorkflowExplorerUIView.ShowStageBar
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        StageBarLocation IWorkflowExplorerUIView.StageBarLocation
        {
            get
            {
                return StageBarLocation.Center;
            }
            set { }
        }

        string IWorkflowExplorerUIView.SideBarInitialState
        {
            get
            {
                return null;
            }
            set { }
        }

        /// <summary>
        /// Renders a div with an optional image, resolved under the owner's images folder, and
        /// optional text; with neither it is an empty div.
        /// </summary>
        private class WorkflowExplorerDialogViewHeader : System.Web.UI.Control
        {
            private WorkflowExplorerDialogView owner;
            
            private string headerText;
            
            private string headerImage;

            public WorkflowExplorerDialogViewHeader(WorkflowExplorerDialogView owner)
            {
                this.owner = owner;
            }

            internal string HeaderText
            {
                get
                {
                    return headerText;
                }
                set
                {
                    headerText = value;
                }
            }

            internal string HeaderImage
            {
                get
                {
                    return headerImage;
                }
                set
                {
                    headerImage = value;
                }
            }

            protected override void Render(HtmlTextWriter writer)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "weDialogHeader");
                writer.RenderBeginTag("div");
                
                if (!string.IsNullOrEmpty(headerImage))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, owner.ImagesLocaltion + headerImage);
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weDialogHeaderImage");
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                }

                if (!string.IsNullOrEmpty(headerText))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "weDialogHeaderText");
                    writer.RenderBeginTag("span");
                    writer.Write(headerText);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
