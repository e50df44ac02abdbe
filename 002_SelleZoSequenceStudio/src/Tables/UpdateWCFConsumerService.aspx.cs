/*
 * Edits a WCF consumer service definition with a WcfConsumerDisco control. On the first request
 * the definition for Id is fetched and a clone of it is handed to the control. A valid update
 * click saves through the control and redirects to the data view, and failures are shown through
 * IUIService.
 */
using System;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Studio.Tables
{
    public partial class UpdateWCFConsumerService : TableUpdateBasePage
    {
        protected Label lblTableName;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected WcfConsumerDisco WcfConsumerDiscoControl;

        private WcfConsumerDisco WcfConsumerDisco { get { return WcfConsumerDiscoControl; } }

        public new TableUpdatePage Master { get { return (TableUpdatePage)base.Master; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }
            // Attached on every request so that the update postback finds its handler.
            Master.UpdateButtonClick += Master_UpdateButtonClick;
        }

        protected override void SetTitles()
        {
            // Labels
            lblTableName.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, RsTableNames.WCFConsumerServices);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Fetched only on the first request, so postbacks keep what the user edited; a
                // null result sets nothing.
                var wcfConsumer = ServiceConsumerDefinition.GetServiceConsumer(this, Id);
                if (wcfConsumer != null)
                {
                    WcfConsumerDisco.Definition = (ServiceConsumerDefinition)wcfConsumer.Clone();
                }
            }
            base.OnPreRender(e);
        }

        #region Events
        private void Master_UpdateButtonClick(object sender, EventArgs e)
        {
            // An invalid page returns without saving or redirecting.
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                WcfConsumerDisco.Save();
                // Any exception from Save or the redirect reaches the catch below and is shown
                // through IUIService.
                RedirectDataViewPage();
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
