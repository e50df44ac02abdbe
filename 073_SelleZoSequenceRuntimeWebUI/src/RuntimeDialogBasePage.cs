/*
 * Base for dialog pages that host a WorkflowExplorer under the Dialog configuration and show one
 * view. Subclasses supply storage for the doctype and compatibility strings and may fix the view
 * name. The base writes default strings at init complete and navigates to the view on the first
 * load. It takes the page title from the explorer and adds stylesheets in the two pre-render
 * stages.
 */
using System.Collections.Generic;
using System.Web.UI;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Runtime.Web.UI.Themes;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public abstract class RuntimeDialogBasePage : RuntimeBasePage, IWorkflowExplorerPage
    {
        private WorkflowExplorer explorer;
        /// <summary>
        /// Starts empty. Whatever is added through IWorkflowExplorerPage.StyleSheets is registered
        /// in OnPreRenderComplete together with the theme stylesheets.
        /// </summary>
        private readonly List<string> styleSheets = new List<string>();
        protected abstract string DocumentType { get; set; }
        protected abstract string IEUserAgentCompatibility { get; set; }

        /// <summary>
        /// Null when the request has no view value; subclasses override this to fix the view.
        /// </summary>
        protected virtual string ViewName => Request.QueryString["view"];
        protected virtual string ConfigName => "Dialog";
        protected virtual WorkflowExplorerDisplayMode DisplayMode => WorkflowExplorerDisplayMode.Normal;

        string IWorkflowExplorerPage.DocumentType {
            get { return DocumentType; }
            set { DocumentType = value; }
        }
        string IWorkflowExplorerPage.IEUserAgentCompatibility {
            get { return IEUserAgentCompatibility; }
            set { IEUserAgentCompatibility = value; }
        }
        ICollection<string> IWorkflowExplorerPage.StyleSheets => styleSheets;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            explorer = new WorkflowExplorer();
            explorer.ConfigName = ConfigName;
            explorer.DisplayMode = DisplayMode;
            Form.Controls.Add(explorer);
        }

        protected override void OnInitComplete(System.EventArgs e)
        {
            base.OnInitComplete(e);

            // These defaults are written at init complete, and later writes through
            // IWorkflowExplorerPage replace them.
            IEUserAgentCompatibility = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge;\">";
            DocumentType = "<!doctype html>";
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Creates explorer if child controls are not yet built, so NavigateToView has a
            // target.
            EnsureChildControls();
            base.OnLoad(e);

            if (!Page.IsPostBack)
            {
                explorer.NavigateToView(ViewName, GetHttpWorkflowRequest());
            }
        }

        /// <summary>
        /// Virtual so a subclass can navigate with a request other than one read from the current
        /// HTTP context.
        /// </summary>
        protected virtual SelleZo.Sequence.IWorkflowRequest GetHttpWorkflowRequest()
        {
            return new SelleZo.Sequence.Client.Web.HttpWorkflowRequest(Context);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            Page.Title = explorer.Title;

            base.OnPreRender(e);

            // This Default.css link is added during pre-render, before the theme stylesheets
            // registered at pre-render complete.
            var mainStylesheetsSource = Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/Default.css";
            var mainStylesheetsLink = new LinkControl();
            mainStylesheetsLink.Href = UrlUtility.GetFingerprint(mainStylesheetsSource);
            mainStylesheetsLink.Attributes.Add("type", "text/css");
            mainStylesheetsLink.Attributes.Add("rel", "stylesheet");

            // Without a header, the link is added to the page's own control collection instead.
            if (Page.Header != null)
            {
                Page.Header.Controls.Add(mainStylesheetsLink);
            }
            else {
                Page.Controls.Add(mainStylesheetsLink);
            }
        }

        protected override void OnPreRenderComplete(System.EventArgs e)
        {
            base.OnPreRenderComplete(e);

            var provider = ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(PathUtil.ThemeName);
            
            styleSheets.AddRange(provider.GetWorkflowExplorerStylesheets());
            styleSheets.ForEach(RegisterStyleSheet);
        }
    }
}
