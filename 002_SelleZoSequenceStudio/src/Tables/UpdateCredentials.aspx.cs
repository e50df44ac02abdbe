/*
 * Edits a stored credential with a RunAsEditor control. On the first request the credential whose
 * Guid comes from the Id request value is fetched, and a clone of it is handed to the editor. On
 * every request the master's update button is hooked, and a valid update saves through the editor
 * and redirects to the data view.
 */
using System;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateCredentials : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected RunAsEditor CredentialControl;

        private RunAsEditor RunAsEditor { get { return CredentialControl; } }

        public new TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }

        public Guid CredentialId
        {
            get
            {
                // The success flag of GuidUtil.TryParse is ignored, so the result is whatever id
                // it wrote, also when Id is missing or is not a Guid.
                Guid id;
                GuidUtil.TryParse(Request["Id"], out id);
                return id;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }
            // Attached on every request so that an update postback finds its handler.
            Master.UpdateButtonClick += Master_UpdateButtonClick;
        }

        protected override void SetTitles()
        {
            // Labels
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.Credentials);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                var credential = CredentialDefinition.GetCredential(this, CredentialId);
                if (credential != null)
                {
                    RunAsEditor.Definition = (CredentialDefinition)credential.Clone();
                }
            }
            base.OnPreRender(e);
        }

        #region Events
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            // Nothing is saved and there is no redirect when any validator on the page failed.
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                RunAsEditor.Save();
                // A ThreadAbortException from this call, such as an ending redirect raises, is
                // caught separately below and is not shown as an error; the runtime rethrows it
                // after the catch.
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                var uiService = GetService<IUIService>();
                uiService.ShowError(ex);
            }
        }
        #endregion
    }
}
