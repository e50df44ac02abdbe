/*
 * Master page for table add forms. It owns the Add and Cancel buttons, relays a server-side Add
 * click to the content page through AddButtonClick, and emits the tableId, queryPath and
 * dataViewPageName client variables. The content page must subscribe during its own Page_Load,
 * which runs before postback events fire. Its Page property casts the hosting page to
 * TableAddBasePage, and Page_Load reads Direction through a cast to AdministrationPage.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class TableAddPage : MasterPage
    {
        /// <summary>
        /// Raised by btnAdd_Click. It stays null when no content page subscribed, and then the
        /// click does nothing.
        /// </summary>
        internal event EventHandler<EventArgs> AddButtonClick;

        public BasePages.TableAddBasePage Page
        {
            get { return (BasePages.TableAddBasePage)base.Page; }
        }

        /// <summary>
        /// EnsureChildControls guarantees btnAdd has been created before it is read or written.
        /// </summary>
        [DefaultValue(true)]
        public bool AddButtonEnabled
        {
            get
            {
                EnsureChildControls();
                return this.btnAdd.Enabled;
            }
            set
            {
                EnsureChildControls();
                this.btnAdd.Enabled = value;
            }
        }

        /// <summary>
        /// btnCancel is a plain HTML input button, so its client handler is stored directly in the
        /// onclick attribute.
        /// </summary>
        public string CancelClientClick
        {
            get { return this.btnCancel.Attributes["onclick"]; }
            set { this.btnCancel.Attributes["onclick"] = value; }
        }

        public string InsertClientClick
        {
            get { EnsureChildControls(); return this.btnAdd.OnClientClick; }
            set { EnsureChildControls(); this.btnAdd.OnClientClick = value; }
        }

        /// <summary>
        /// Kept in ViewState so that a value set on the first request survives postbacks. It falls
        /// back to QueryDataView.aspx when nothing has been stored.
        /// </summary>
        public string DataViewPageName
        {
            get { return SelleZo.Sequence.Design.Web.UI.UIExtensions.Get<string>(this.ViewState, "DataViewPageName", "QueryDataView.aspx"); }
            set { SelleZo.Sequence.Design.Web.UI.UIExtensions.Set<string>(this.ViewState, "DataViewPageName", value); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.body.Attributes["dir"] = (this.Page as SelleZo.Sequence.Studio.BasePages.AdministrationPage).Direction;

            if (!this.IsPostBack)
                SetButtons();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (this.AddButtonClick != null)
                this.AddButtonClick(sender, e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Add stays visible only when the page is a TableAddBasePage whose Permission equals
            // Write. Any other permission value hides it, and so does a page of another type,
            // since isPermitted then stays true.
            bool isPermitted = true;
            BasePages.TableAddBasePage basePage = this.Page as BasePages.TableAddBasePage;
            if (basePage != null)
                isPermitted = basePage.Permission != Security.TablePermissionAccess.Write;
            if (isPermitted)
                btnAdd.Visible = false;

            StringBuilder sbScript = new StringBuilder();

            sbScript.AppendFormat("var tableId = \"{0}\";\n", Web.Security.AntiXss.JavaScriptEncode(this.Page.TableId.ToString(), false));
            sbScript.AppendFormat("var queryPath = \"{0}\";\n	", Web.Security.AntiXss.JavaScriptEncode(this.Page.QueryPath, false));
            sbScript.AppendFormat("var dataViewPageName = \"{0}\";\n	", this.DataViewPageName, false);

            // addScriptTags is true, so the builder holds only bare statements.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "initial", sbScript.ToString(), true);

            // Right-to-left users get an extra footer class alongside the default one.
            if (!basePage.CurrentUser.CurrentUserInfo.Ltr)
                this.pageFooter.Attributes.Add("class", "page-footer page-footer-rtl");
        }

        private void SetButtons()
        {
            this.btnAdd.Text = Resources.RsButtons.Add;
            this.btnCancel.Value = Resources.RsButtons.Cancel;
        }
    }
}
