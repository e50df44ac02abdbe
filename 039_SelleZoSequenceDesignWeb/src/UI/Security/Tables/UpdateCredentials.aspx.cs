/*
 * Code-behind for the page that edits an existing credential. On the first request it loads the
 * credential named by the Id request value and hands it, with its assembly-qualified type name, to
 * the RunAsEditor. On every request it wires the master page's Update and Cancel buttons, and both
 * end by redirecting to the credentials list.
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
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.Security.Tables
{
    public partial class UpdateCredentials : SelleZo.Sequence.Design.Web.UI.Tables.TableUpdateBasePage
    {
        public Guid CredentialId 
        {
            get
            {
                // Request["Id"] searches the query string, form, cookies and server variables in
                // turn. When parsing fails, the id returned is whatever GuidUtil.TryParse leaves.
                Guid id;
                GuidUtil.TryParse(Request["Id"], out id);
                return id;
            }
        }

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

                var cred = CredentialProvider.Instance.GetCredential(CredentialId, this);
                RunAsEditor.Credential = cred;
                // This is the same assembly-qualified form that CredentialDesigner.Descriptors
                // uses for TypeName.
                RunAsEditor.CredentialType = cred.GetType().AssemblyQualifiedName;
            }

            // Handlers are attached again on each request because event subscriptions are not kept
            // between requests.
            Master.UpdateButtonClick += Master_UpdateButtonClick;
            Master.CancelButtonClick += Master_CancelButtonClick;
        }

        protected override void SetTitles()
        {
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Credentials);
        }

        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;

            try
            {
                // Save's result is not checked: any Save that does not throw is followed by the
                // redirect, whose ThreadAbortException is swallowed below.
                RunAsEditor.Save();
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

        public TableUpdatePage Master
        {
            get { return (TableUpdatePage)Page.Master; }
        }
    }
}
