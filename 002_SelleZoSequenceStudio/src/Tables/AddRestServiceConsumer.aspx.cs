/*
 * Provides the code-behind for a form that adds a REST service consumer, whose fields live in the
 * RestDetails control. The title and script variables are set only on the first request, while the
 * master's add-button handler is attached each time. On a valid click the details control saves
 * itself and the page redirects to the data view; any other exception is reported through
 * IUIService.
 */
using System;
using System.Globalization;
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Design.Web;
using WebControls = System.Web.UI.WebControls;

namespace SelleZo.Sequence.Studio.Tables
{
   public class AddRestServiceConsumer : TableAddBasePage
   {
      #region Web Controls declarations
      protected System.Web.UI.WebControls.Label lblTableName;
      protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ValidationSummary1;
      protected SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerDetails RestDetails;
      #endregion Web Controls declarations

      public TableAddPage Master { get { return (TableAddPage)Page.Master; } }

      protected override void OnLoad(EventArgs e)
      {
         if (!IsPostBack)
         {
            SetTitles();
            RegisterJavascriptVariables();
         }

         // Attached on postbacks too, because the click event is raised during a postback and
         // handlers do not survive between requests.
         Master.AddButtonClick += this.OnMasterAddButtonClick;
      }

      #region Protected methods

      protected override void SetTitles()
      {
         // The invariant culture fixes the format, giving the add-record text, a colon and a
         // space, then the table name.
         lblTableName.Text = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", RsFieldLabels.AddRecordTo, RsTableNames.WCFRestConsumerServices);
      }

      #endregion Methods

      #region Private methods

      private void OnMasterAddButtonClick(object sender, EventArgs e)
      {
         if (!IsValid)
         {
            return;
         }

         try
         {
            // Any failure while saving is shown to the user, who stays on the form.
            RestDetails.Save();
            RedirectDataViewPage();
         }
         catch (System.Threading.ThreadAbortException)
         {
            // Page move has been aborted for some reason.
         }
         catch(Exception ex)
         {
            // The ThreadAbortException catch comes first, so the abort raised by the redirect is
            // not reported to the user as an error.
            IUIService uiService = this.GetService<IUIService>();
            uiService.ShowError(ex);
         }
      }

      #endregion Methods

    }
}
