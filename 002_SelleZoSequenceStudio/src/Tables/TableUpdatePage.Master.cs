/*
 * Master page for table update forms, the counterpart of TableAddPage. It owns the Update and
 * Close buttons, relays a server-side Update click to the content page through UpdateButtonClick,
 * and emits the tableId, queryPath and dataViewPageName client variables. Content pages subscribe
 * during their Page_Load, before postback events are raised. They can also replace the Update
 * button's client-side click script or change its visibility and enabled state. In OnPreRender the
 * permission check runs after those settings, so it can still hide the button.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using System.ComponentModel;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class TableUpdatePage : MasterPage
    {
        /// <summary>
        /// Raised by btnUpdate_Click. It is null when no content page has subscribed.
        /// </summary>
        internal event EventHandler<EventArgs> UpdateButtonClick;

        public BasePages.TableUpdateBasePage Page
        {
            get { return (BasePages.TableUpdateBasePage)base.Page; }
        }

        /// <summary>
        /// btnClose is an HTML input button, so its client handler is written straight into the
        /// onclick attribute.
        /// </summary>
        public string CancelClientClick
        {
            get { return this.btnClose.Attributes["onclick"]; }
            set { this.btnClose.Attributes["onclick"] = value; }
        }

        public string UpdateClientClick
        {
            get { EnsureChildControls(); return this.btnUpdate.OnClientClick; }
            set { EnsureChildControls(); this.btnUpdate.OnClientClick = value; }
        }

        /// <summary>
        /// Any value set here can be overridden in OnPreRender, which hides the button unless the
        /// permission is Write.
        /// </summary>
        [DefaultValue(true)]
        public bool UpdateButtonVisible
        {
            get
            {            
                this.EnsureChildControls();
                return this.btnUpdate.Visible; 
            }
            set 
            {
                this.EnsureChildControls();
                this.btnUpdate.Visible = value; 
            }
        }

        [DefaultValue(true)]
        public bool UpdateButtonEnabled
        {
            get
            {
                EnsureChildControls();
                return this.btnUpdate.Enabled;
            }
            set
            {
                EnsureChildControls();
                this.btnUpdate.Enabled = value;
            }
        }

        /// <summary>
        /// Kept in ViewState across postbacks. It defaults to QueryDataView.aspx when nothing has
        /// been stored.
        /// </summary>
        public string DataViewPageName
        {
            get { return SelleZo.Sequence.Design.Web.UI.UIExtensions.Get<string>(this.ViewState, "DataViewPageName", "QueryDataView.aspx"); }
            set { SelleZo.Sequence.Design.Web.UI.UIExtensions.Set<string>(this.ViewState, "DataViewPageName", value); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The body's text direction follows the current user's Ltr flag: "ltr" when it is set,
            // otherwise "rtl".
            this.body.Attributes["dir"] = (this.Page as SelleZo.Sequence.Studio.BasePages.AdministrationPage).CurrentUser.CurrentUserInfo.Ltr ? "ltr" : "rtl";

            if (!this.IsPostBack)
                SetButtons();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            StringBuilder sbScript = new StringBuilder();

            // The table id and query path are JavaScript-encoded before being placed inside the
            // double-quoted literals.
            sbScript.AppendFormat("var tableId = \"{0}\";\n	", Web.Security.AntiXss.JavaScriptEncode(this.Page.TableId.ToString(), false));
            sbScript.AppendFormat("var queryPath = \"{0}\";\n	", Web.Security.AntiXss.JavaScriptEncode(this.Page.QueryPath, false));
            sbScript.AppendFormat("var dataViewPageName = \"{0}\";\n	", this.DataViewPageName, false);

            // addScriptTags is true because the builder contains only statements, and the
            // "initial" key prevents a duplicate block.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "initial", sbScript.ToString(), true);

            // The button stays visible only for a TableUpdateBasePage whose Permission equals
            // Write. A Read permission, for example, sets isPermitted to true and hides Update.
            bool isPermitted = true;
            BasePages.TableUpdateBasePage basePage = this.Page as BasePages.TableUpdateBasePage;
            if (basePage != null)
                isPermitted = basePage.Permission != Security.TablePermissionAccess.Write;
            if (isPermitted)
                btnUpdate.Visible = false;

            if (!basePage.CurrentUser.CurrentUserInfo.Ltr)
                this.pageFooter.Attributes.Add("class", "page-footer page-footer-rtl");
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (this.UpdateButtonClick != null)
                this.UpdateButtonClick(sender, e);
        }

        /// <summary>
        /// Runs only on the first request; the button texts then come back from view state on
        /// postbacks.
        /// </summary>
        private void SetButtons()
        {
            this.btnUpdate.Text = Resources.RsButtons.Update;
            this.btnClose.Value = Resources.RsButtons.Cancel;
        }
    }
}
