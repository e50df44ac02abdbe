/*
 * Hosts a WorkflowExplorer control as the main runtime page. The control is built in
 * CreateChildControls, navigated from the request on the first load, and supplies the page title.
 * When the request names no message, activity or workflow instance, the page listens for a newly
 * created instance and may redirect to a URL that addresses it. The doctype, compatibility meta
 * tag and stylesheet list are exposed through IWorkflowExplorerPage and written out only in
 * OnPreRenderComplete, so changes made before then show up in the output.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Runtime.Web.UI.Themes;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Runtime.Web.UI
{
    public partial class RunTime : RuntimeBasePage, IWorkflowExplorerPage 
    {
        private string documentType = "<!doctype html>";
        private string ieUserAgentCompatibility = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge;\">";
        private WorkflowExplorer explorer;
        /// <summary>
        /// Starts with the theme's explorer stylesheet; entries added through
        /// IWorkflowExplorerPage.StyleSheets land in this same list.
        /// </summary>
        private readonly List<string> styleSheets = new List<string>   {
            Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/default.css"
        };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();           

            explorer = new WorkflowExplorer();
            if (Request.QueryString["config"] != null) {
                explorer.ConfigName = Request.QueryString["config"];
            }

            Form.Controls.Add(explorer);            
        }

        protected override void OnLoad(EventArgs e)
        {
            // Makes sure explorer exists before it is used, whether or not child controls were
            // already created.
            EnsureChildControls();
            base.OnLoad(e);
            
            if (!Page.IsPostBack)
            {
                var request = new HttpWorkflowRequest(Context);

                // When all three ids are zero the request addresses no existing instance, and that
                // is the only case that subscribes to instance creation.
                if (request.MessageInstanceId == 0 && request.ActivityInstanceId == 0 && request.WorkflowInstanceId == 0)
                {
                    explorer.Controller.WorkflowInstanceCreated += OnWorkflowCreated;
                }

                explorer.Navigate(request);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {            
            Page.Title = explorer.Title;

            base.OnPreRender(e);
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            var provider = ThemeStyleSheetProviderFactory.GetThemeStylesheetsProvider(PathUtil.ThemeName);
            
            styleSheets.AddRange(provider.GetWorkflowExplorerStylesheets());
            styleSheets.ForEach(RegisterStyleSheet);

            DocumentTypeLiteral.Text = documentType;
            IECompatModeLiteral.Text = ieUserAgentCompatibility;
        }

        private void OnWorkflowCreated(object sender, EventArgs e)
        {
            var workflowInstance = explorer.Controller.WorkflowInstance;
            // Redirects only when the new instance already has more than one activity instance.
            // For example, ?workflowId=5&workflowSpaceId=2&culture=en with new instance 42 becomes
            // ?culture=en&workflowInstanceId=42 on the same path.
            if (workflowInstance.ActivityInstances.Count > 1)
            {
                //Navigate to the instance.
                NameValueCollection currentQueryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());

                // The copy made by ParseQueryString can be edited, unlike Request.QueryString.
                currentQueryString.Remove("workflowId");
                currentQueryString.Remove("workflowSpaceId");
                currentQueryString.Add("workflowInstanceId", workflowInstance.Id.ToString(CultureInfo.InvariantCulture));
                Response.Redirect(Request.RawUrl.Split('?')[0] + "?" + currentQueryString);
            }
        }

        string IWorkflowExplorerPage.DocumentType {
            get { return documentType; }
            set { documentType = value; }
        }

        string IWorkflowExplorerPage.IEUserAgentCompatibility {
            get { return ieUserAgentCompatibility; }
            set { ieUserAgentCompatibility = value; }
        }

        ICollection<string> IWorkflowExplorerPage.StyleSheets {
            get { return styleSheets; }
        }

    }
}
