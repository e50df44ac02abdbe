/*
 * Hosts the buttons of a table update page and relays their clicks to the content page through
 * UpdateButtonClick and CancelButtonClick. Page_Load sets the page direction and button captions,
 * and wires the default cancel handler, which redirects to the table's data view. OnPreRender then
 * hides the update button without write permission and emits the client variables the page scripts
 * read. The button properties call EnsureChildControls so content pages can set them before the
 * controls are otherwise created.
 */
using System;
using System.Text;
using System.Threading;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    /// <summary>
    /// The master page of the designer's table update pages: the update and cancel buttons under the
    /// page's fields (the update button shows only with write permission on the table; cancel goes back
    /// to the table's data view). Its sibling for add pages is <see cref="TableAddPage"/>.
    /// </summary>
    public partial class TableUpdatePage : MasterPage
    {
        /// <summary>
        /// The cast throws when the content page is no TableUpdateBasePage, whereas OnPreRender
        /// uses a checked cast.
        /// </summary>
        public new TableUpdateBasePage Page
        {
            get { return (TableUpdateBasePage)base.Page; }
        }

        [System.ComponentModel.DefaultValue(true)]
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

        [System.ComponentModel.DefaultValue(true)]
        public bool UpdateButtonEnabled
        {
            get
            {
                this.EnsureChildControls();
                return this.btnUpdate.Enabled;
            }
            set
            {
                this.EnsureChildControls();
                this.btnUpdate.Enabled = value;
            }
        }

        public string UpdateClientClick
        {
            get
            {
                this.EnsureChildControls();
                return this.btnUpdate.OnClientClicked;
            }
            set
            {
                this.EnsureChildControls();
                this.btnUpdate.OnClientClicked = value;
            }
        }

        public string CancelClientClick
        {
            get
            {
                this.EnsureChildControls();
                return this.btnCancel.OnClientClicked;
            }
            set
            {
                this.EnsureChildControls();
                this.btnCancel.OnClientClicked = value;
            }
        }

        public string DataViewPageName
        {
            get { return this.ViewState.Get<string>("DataViewPageName", "QueryDataView.aspx"); }
            set { this.ViewState.Set<string>("DataViewPageName", value); }
        }

        public event EventHandler<EventArgs> UpdateButtonClick;

        public event EventHandler<EventArgs> CancelButtonClick;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The direction comes from the AdministrationPage base and is lower-cased for the
            // body's dir attribute.
            String dir = (base.Page as Administration.AdministrationPage).Direction.ToLower();
            this.body.Attributes["dir"] = dir;

            // Captions are set only on the first request; view state keeps them on postbacks.
            if (!this.IsPostBack)
            {
                this.btnUpdate.Text = RsButtons.Update;
                this.btnCancel.Text = RsButtons.Cancel;
            }

            // Event subscriptions do not survive postbacks, so the redirect handler is added on
            // every load and runs after handlers subscribed before this point.
            CancelButtonClick += new EventHandler<EventArgs>(OnCancelButtonClick);
        }

        protected virtual void OnCancelButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Example: with the default page name this goes to
                // ~/Web/UI/Tables/QueryDataView.aspx?queryPath= followed by the URL-encoded query
                // path; ending the response throws ThreadAbortException, which is swallowed below.
                Response.Redirect("~/Web/UI/Tables/" + DataViewPageName + "?queryPath=" + AntiXss.UrlEncode(Page.QueryPath), true);
            }
            catch (ThreadAbortException)
            {
            }
        }

        protected void OnBtnCancelClick(object sender, EventArgs e)
        {
            if (CancelButtonClick != null)
            {
                CancelButtonClick.Invoke(sender, e);
            }
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (UpdateButtonClick != null)
            {
                UpdateButtonClick.Invoke(sender, e);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            TableUpdateBasePage pageBase = base.Page as TableUpdateBasePage;
            // Runs after content pages could set UpdateButtonVisible, so without Write permission
            // the button stays hidden whatever they chose.
            if (pageBase != null && pageBase.Permission != SelleZo.Sequence.Security.TablePermissionAccess.Write)
            {
                btnUpdate.Visible = false;
            }

            var scripts = new StringBuilder();
            // These startup globals give client scripts the same table, query path and data view
            // page that the cancel redirect uses.
            scripts.AppendFormat("var tableId = \"{0}\";\n", AntiXss.JavaScriptEncode(Page.TableId.ToString(), false));
            scripts.AppendFormat("var queryPath = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Page.QueryPath, false));
            scripts.AppendFormat("var dataViewPageName = \"{0}\";\n\t", DataViewPageName);
            Page.ClientScript.RegisterStartupScript(this.GetType(), "initial", scripts.ToString(), true);

            // Only the footer's class changes for right-to-left users; the body direction was
            // already set in Page_Load.
            if (pageBase != null && !pageBase.CurrentUser.CurrentUserInfo.Ltr)
            {
                this.pageFooter.Attributes.Add("class", "page-footer page-footer-rtl");
            }
        }
    }
}
