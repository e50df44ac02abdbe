/*
 * Code-behind for the page that adds a credential. On load it points the RunAsEditor at the
 * credential type named in the query string and wires the master page's Add and Cancel buttons.
 * Add saves through the editor and returns to the credentials list on success, while Cancel
 * returns straight away.
 */
using System;
using System.Web;
using System.Web.Security;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Runtime;
using System.Web.UI;
using SelleZo.Sequence.Design.Resources;
using SelleZo.Sequence.Security.CredentialProviders;
using SelleZo.Sequence.Design.Web.UI.Security.Credentials;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Security;
using SelleZo.Sequence.Design.Web.UI.Tables;

namespace SelleZo.Sequence.Design.Web.UI.Security.Tables
{
    public partial class AddCredentials : SelleZo.Sequence.Design.Web.UI.Tables.TableAddBasePage
    {
        private RunAsEditor RunAsEditor
        {
            get
            {
                return CredentialControl;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // This runs on every request, postbacks included, so the editor always knows which
            // credential type it is building; the type comes from the query string's type value.
            RunAsEditor.CredentialType = Request.QueryString["type"];

            // Event subscriptions are not kept between requests, so the handlers are attached on
            // each load.
            Master.AddButtonClick += Master_AddButtonClick;
            Master.CancelButtonClick += Master_CancelButtonClick;
        }

        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.Credentials);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        private void Master_AddButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;

            try
            {
                if (RunAsEditor.Save())
                {
                    // Redirect with endResponse true aborts the thread, and the
                    // ThreadAbortException caught below is swallowed so a successful save is not
                    // reported as an error. If Save returns false, the page stays where it is.
                    Response.Redirect("~/Web/UI/Security/Tables/CredentialsManagement.aspx", true);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }

        private void Master_CancelButtonClick(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect("~/Web/UI/Security/Tables/CredentialsManagement.aspx", true);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }

        public TableAddPage Master
        {
            get { return (TableAddPage)Page.Master; }
        }
    }
}
