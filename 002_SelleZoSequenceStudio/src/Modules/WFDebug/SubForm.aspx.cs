/*
 * Shows a workflow form inside a frame during debugging by hosting a WorkflowExplorer with the
 * Debug configuration. On the first request it navigates to the view named in the query string. If
 * no view is named, it uses a task form when a positive messageInstanceId is present and a plain
 * form otherwise. The document type, compatibility meta tag and style sheets are exposed through
 * IWorkflowExplorerPage and written into the page only in OnPreRenderComplete, so changes made
 * earlier in the lifecycle take effect.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Globalization;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.Streaming;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Web.Configuration;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Security.Configuration;

namespace SelleZo.Sequence.Studio.Modules.WFDebug
{
    public partial class SubForm : AdministrationSecuredPage, IWorkflowExplorerPage
    {
        private WorkflowExplorer explorer;

        /// <summary>
        /// These defaults are written into DocumentTypeLiteral and IECompatModeLiteral unless they
        /// are replaced through the interface setters.
        /// </summary>
        private string documentType = "<!doctype html>";
        private string ieUserAgentCompatibility = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge;\">";
        /// <summary>
        /// The field is readonly, but the interface hands out this same list, so entries can still
        /// be added. Each entry becomes a link element in the page header.
        /// </summary>
        private readonly IList<string> styleSheets = new List<string> { SelleZo.Sequence.Client.Web.Utils.PathUtil.ThemePath + "WorkflowExplorer/default.css" };

        #region IWorkflowExplorerPage Members

        string IWorkflowExplorerPage.DocumentType
        {
            set { documentType = value; }
            get { return documentType; }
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

        #endregion

        /// <summary>
        /// A missing or non-numeric value, or one too big for int, parses as 0 and yields false.
        /// For example, messageInstanceId=15 yields true.
        /// </summary>
        private bool IsTask
        {
            get
            {
                int messageInstanceId;
                int.TryParse(Request.QueryString["messageInstanceId"], out messageInstanceId);
                return messageInstanceId > 0;
            }
        }

        /// <summary>
        /// Uses the query-string cultures when either is given and a default localization context
        /// otherwise. Any exception falls back to the standard culture initialization.
        /// </summary>
        protected override void InitializeCulture()
        {
            string culture = Request.QueryString["culture"];
            string uiculture = Request.QueryString["uiculture"];
            try
            {
                if (string.IsNullOrEmpty(culture) && string.IsNullOrEmpty(uiculture))
                {
                    GlobalizationContext.Create(LocalizationContext.Create());
                }
                else
                {
                    GlobalizationContext.Create(culture, LocalizationContext.Create(uiculture));
                }
            }
            catch
            {
                base.InitializeCulture();
            }
        }

        protected override void CreateChildControls()
        {
            // The explorer is appended after the base controls, directly into the page form.
            base.CreateChildControls();

            explorer = new WorkflowExplorer();
            this.Form.Controls.Add(explorer);
            explorer.ConfigName = "Debug";
            explorer.DisplayMode = WorkflowExplorerDisplayMode.Normal;
        }

        protected override void OnLoad(EventArgs e)
        {
            this.EnsureChildControls();

            base.OnLoad(e);

            if (!Page.IsPostBack)
            {
                // to check if task
                string viewName = Request.QueryString["view"];
                if (string.IsNullOrEmpty(viewName))
                {
                    // An explicit view parameter wins. For example, no view plus
                    // messageInstanceId=15 selects TaskFormView.
                    viewName = IsTask ? "TaskFormView" : "FormView";
                }
                explorer.IsFrame = true;
                explorer.NavigateToView(viewName, new HttpWorkflowRequest(this.Context));
            }
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            foreach (string href in styleSheets)
            {
                var l = new HtmlLink();
                // Each href is passed through UrlUtility.GetFingerprint before it is written.
                l.Attributes.Add("href", UrlUtility.GetFingerprint(href));
                l.Attributes.Add("type", "text/css");
                l.Attributes.Add("rel", "stylesheet");
                Page.Header.Controls.Add(l);
            }

            DocumentTypeLiteral.Text = this.documentType;
            IECompatModeLiteral.Text = this.ieUserAgentCompatibility;
        }
    }
} 
