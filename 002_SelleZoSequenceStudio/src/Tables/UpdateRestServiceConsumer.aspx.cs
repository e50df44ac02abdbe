/*
 * Edits an existing REST service consumer definition. On the first request the definition with the
 * page's Id is fetched, and a Clone of it is handed to the RestServiceConsumerDetails control. On
 * a valid postback from the master's Update click, the control saves the definition and the user
 * is redirected to the data view.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.ServiceModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime.Framework;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.Studio.BasePages;
using System;
using System.Globalization;
using System.Threading;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
    public class UpdateRestServiceConsumer : BasePages.TableUpdateBasePage
    {
        protected System.Web.UI.WebControls.Label lblTableName;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected RestServiceConsumerDetails RestDetails;

        public new TableUpdatePage Master => (TableUpdatePage)base.Master;

        protected override void OnLoad(EventArgs e)
        {
            if (!IsPostBack)
            {
                SetTitles();
                RegisterJavascriptVariables();
            }

            // This is subscribed on every request because handlers are not kept across postbacks.
            // The button's click is raised after Load.
            Master.UpdateButtonClick += OnMasterUpdateButtonClick;
        }

        protected override void SetTitles()
        {
            lblTableName.Text = string.Format(CultureInfo.CurrentUICulture, "{0}: {1}", Resources.RsFieldLabels.UpdateTable, Resources.RsTableNames.WCFRestConsumerServices);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!IsPostBack)
            {
                // The definition is loaded only on the first request, before base.OnPreRender, so
                // the control has its Definition before its own PreRender runs. If no definition
                // is found for Id, the control is given none.
                var def = ServiceConsumerDefinition.GetRestServiceConsumer(this, Id);

                if (def != null)
                {
                    RestDetails.Definition = (ServiceConsumerDefinition)def.Clone();
                }
            }

            base.OnPreRender(e);
        }

        private void OnMasterUpdateButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;

            try
            {
                RestDetails.Save();
                RedirectDataViewPage();
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                var uiService = GetService<IUIService>();
                uiService.ShowError(ex);
            }
        }
    }
}
