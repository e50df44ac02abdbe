/*
 * Master page for the table add pages: it sets text direction, owns the Add and Cancel buttons and
 * passes their clicks to content pages through events. In PreRender it hides Add when the page's
 * permission is not Write, writes the table id, queryPath and view page name into script, and
 * registers the jQuery style sheet and scripts. Cancel by default redirects back to the table's
 * data view.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Rad.Web.UI;
using System.Web.Configuration;
using System.Text;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Web.Security;
using System.Threading;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    /// <summary>
    /// Summary description for TableAddPage
    /// </summary>
    public partial class TableAddPage : MasterPage
    {
        /// <summary>
        /// Hides MasterPage.Page with a typed cast; any content page that is not a TableAddBasePage
        /// throws InvalidCastException here.
        /// </summary>
        public new TableAddBasePage Page
        {
            get
            {
                return (TableAddBasePage)base.Page;
            }
        }

        [System.ComponentModel.DefaultValue(true)]
        public Boolean AddButtonEnabled
        {
            get
            {
                // EnsureChildControls makes sure btnAdd has been created, even when the property
                // is used before the control tree is built.
                this.EnsureChildControls();
                return this.btnAdd.Enabled;
            }
            set
            {
                this.EnsureChildControls();
                this.btnAdd.Enabled = value;
            }
        }

        public String InsertClientClick
        {
            get
            {
                this.EnsureChildControls();
                return this.btnAdd.OnClientClicked;
            }
            set
            {
                this.EnsureChildControls();
                this.btnAdd.OnClientClicked = value;
            }
        }

        /// <summary>
        /// Kept in view state under "DataViewPageName", so a value set by a content page stays
        /// across postbacks; QueryDataView.aspx is passed as the fallback.
        /// </summary>
        public String DataViewPageName
        {
            get
            {
                return this.ViewState.Get("DataViewPageName", "QueryDataView.aspx");
            }
            set
            {
                this.ViewState.Set("DataViewPageName", value);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The content page's Direction is lowercased and written as the dir attribute of both
            // html and body.
            String dir = (base.Page as Administration.AdministrationPage).Direction.ToLower();
            this.HtmlTag.Attributes["dir"] = dir;
            this.body.Attributes["dir"] = dir;

            if (!this.IsPostBack)
            {
                this.SetButtons();
            }

            // Subscribed on every request, postbacks included, because a new master page instance
            // is created for each request and does not keep earlier subscriptions.
            CancelButtonClick += new EventHandler<EventArgs>(OnCancelButtonClick);
        }

        public event EventHandler<EventArgs> AddButtonClick;

        public event EventHandler<EventArgs> CancelButtonClick;

        protected virtual void OnCancelButtonClick(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect("~/Web/UI/Tables/QueryDataView.aspx?queryPath=" + AntiXss.UrlEncode(Page.QueryPath), true);
            }
            catch (ThreadAbortException)
            {
                // Response.Redirect call throws ThreadAbortException exception by design.  
            }
        }

        /// <summary>
        /// Raises CancelButtonClick, which always includes the default redirect handler attached in
        /// Page_Load.
        /// </summary>
        protected void OnBtnCancelClick(object sender, EventArgs e)
        {
            if (CancelButtonClick != null)
            {
                CancelButtonClick.Invoke(sender, e);
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (AddButtonClick != null)
            {
                AddButtonClick.Invoke(sender, e);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Boolean permission = true;

            TableAddBasePage pageBase = base.Page as TableAddBasePage;

            if (pageBase != null)
            {
                // The flag is true when access is anything but Write, and then Add is hidden. With
                // no TableAddBasePage it stays true, so the button is hidden then too.
                permission = pageBase.Permission != SelleZo.Sequence.Security.TablePermissionAccess.Write;
            }

            if (permission)
            {
                btnAdd.Visible = false;
            }
            var scripts = new StringBuilder();

            scripts.AppendFormat("var tableId = \"{0}\";\n", AntiXss.JavaScriptEncode(Page.TableId.ToString(), false));
            scripts.AppendFormat("var queryPath = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Page.QueryPath, false));
            scripts.AppendFormat("var dataViewPageName = \"{0}\";\n\t", DataViewPageName, false);

            Page.ClientScript.RegisterStartupScript(this.GetType(), "initial", scripts.ToString(), true);

            if (!pageBase.CurrentUser.CurrentUserInfo.Ltr)
            {
                this.pageFooter.Attributes.Add("class", "page-footer page-footer-rtl");
            }

            SetStyles();
            SetScripts();
        }

        private void SetButtons()
        {
            this.btnAdd.Text = RsButtons.Add;
            this.btnCancel.Text = RsButtons.Cancel;
        }

        private void SetStyles()
        {
            RegisterStyleSheet("jqueryui", "~/Shared Resources/styles/jquery-ui.min.css");
        }

        private void SetScripts()
        {
            Page.ClientScript.RegisterClientScriptInclude("jsjqueryjs", UrlUtility.GetFingerprint("~/Shared Resources/js/jQuery/jquery.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("jsquery1121custom", UrlUtility.GetFingerprint("~/Shared Resources/js/jQuery/jquery-ui.min.js"));
            Page.ClientScript.RegisterClientScriptInclude("jsjqueryuitrans", UrlUtility.GetFingerprint("~/Shared Resources/js/jQuery/jquery-ui-trans.js"));
            Page.ClientScript.RegisterClientScriptInclude("jsjqueryinclude", UrlUtility.GetFingerprint("~/Shared Resources/js/jQuery/jQueryInclude.js"));
            Page.ClientScript.RegisterClientScriptInclude("jsstringjs", UrlUtility.GetFingerprint("~/Shared Resources/js/String.js"));
        }

        /// <summary>
        /// Adds a link element to the page head when the head runs at server; otherwise it writes
        /// the same link tag as a raw client script block, with no script tags added.
        /// </summary>
        private void RegisterStyleSheet(string name, string virtualPath)
        {
            string absoluteUrl = UrlUtility.GetFingerprint(virtualPath);
            if (Page.Header != null)
            {
                HtmlLink linkControl = new HtmlLink();
                linkControl.ID = name;
                linkControl.Href = absoluteUrl;
                linkControl.Attributes["rel"] = "stylesheet";
                linkControl.Attributes["type"] = "text/css";

                Page.Header.Controls.Add(linkControl);
                return;
            }
            System.Web.UI.ScriptManager.RegisterClientScriptBlock(Page, typeof(Page), name, string.Format("<link href=\"{0}\" type=\"text/css\" rel=\"stylesheet\" />", absoluteUrl), false);
        }
    }
}
