/*
 * Dialog page that hosts a WorkflowExplorer configured as Dialog and lets it shape the page shell.
 * The explorer is created in CreateChildControls and navigated on the first request to the view
 * named in the query string, and it supplies the page title. Through the IWorkflowExplorerPage
 * members it can change the doctype, the IE compatibility meta tag and the stylesheet list, which
 * are written out only in OnPreRenderComplete.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.Themes;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Studio._layouts
{
    public class RuntimeDialog : AdministrationSecuredPage, IWorkflowExplorerPage
    {
        private WorkflowExplorer explorer;

        private string documentType = "<!doctype html>";

        private string ieUserAgentCompatibility = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge;\">";

        /// <summary>
        /// ASP.NET creates a page object for each request, so this list starts fresh every time and
        /// the theme sheets added later do not pile up.
        /// </summary>
        private readonly List<string>
                            styleSheets = new List<string>
                            {
                            SelleZo.Sequence.Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/default.css",
                        };

        protected System.Web.UI.WebControls.Literal DocTypeLiteral;
        protected System.Web.UI.WebControls.Literal IECompatModeLiteral;

        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected AjaxManagerAdapter ajaxManager;

        protected System.Web.UI.ScriptManager PageScriptManager;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            explorer = new WorkflowExplorer { ConfigName = "Dialog" };
            this.Form.Controls.Add(explorer);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Makes sure the explorer exists before the base load runs and before navigation uses
            // it.
            this.EnsureChildControls();
            
            base.OnLoad(e);

            if (!this.Page.IsPostBack)
            {
                string viewName = Request.QueryString["view"];

                // Postbacks skip navigation, and a missing view parameter is passed on as null.
                explorer.NavigateToView(viewName, new HttpWorkflowRequest(this.Context));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.Page.Title = explorer.Title;

            System.Web.UI.ScriptManager manager = System.Web.UI.ScriptManager.GetCurrent(this.Page); 

            if (manager != null)
            {		
                manager.RegisterRadScriptReferences();
            }
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            IThemeStylesheetsProvider stylesheetsProvider = ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(PathUtil.ThemeName);
            
            // Theme sheets are appended after default.css and after any sheets the explorer added
            // through StyleSheets.
            styleSheets.AddRange(stylesheetsProvider.GetWorkflowExplorerStylesheets());

            styleSheets.ForEach(this.RegisterStyleSheet);

            // Assigned this late so that any values the explorer set through the interface
            // properties are the ones rendered.
            DocTypeLiteral.Text = documentType;
            IECompatModeLiteral.Text = ieUserAgentCompatibility;
        }

        string IWorkflowExplorerPage.DocumentType
        {
            get { return documentType; }
            set { documentType = value; }
        }

        string IWorkflowExplorerPage.IEUserAgentCompatibility
        {
            get { return ieUserAgentCompatibility; }
            set { ieUserAgentCompatibility = value; }
        }

        ICollection<string> IWorkflowExplorerPage.StyleSheets
        {
            get { return styleSheets; }
        }
    }
}
