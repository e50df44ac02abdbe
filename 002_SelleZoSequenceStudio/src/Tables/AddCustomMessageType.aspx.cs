/*
 * Provides the code-behind for a form that adds one custom message type made of a name, an icon
 * and a URL. On a valid postback the add-button handler builds a CustomMessageTypeDefinition from
 * the three text boxes, stores it through AdministrationService under this page's TableId and
 * redirects to the data view. Server validation rejects a name that another custom message type
 * already uses, compared without regard to case.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
    public class AddCustomMessageType : TableAddBasePage
    {
        #region Web Controls declarations
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Label lblTableName;
        protected System.Web.UI.WebControls.Label NameLabel;
        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator;
        protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
        protected System.Web.UI.WebControls.Label IconLabel;
        protected System.Web.UI.WebControls.TextBox IconTextBox;
        protected System.Web.UI.WebControls.Label UrlLabel;
        protected System.Web.UI.WebControls.TextBox UrlTextBox;

        #endregion Web Controls declarations

        public TableAddPage Master { get { return (TableAddPage)Page.Master; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Event handlers are not kept between requests, so the subscription is made again on
            // every load, postbacks included.
            Master.AddButtonClick += this.OnAddButtonClick;
        }

        #region Protected methods

        protected override void SetLabels()
        {
            NameLabel.Text = RsFieldLabels.Name;
            UrlLabel.Text = RsFieldLabels.Url;
            IconLabel.Text = RsFieldLabels.Icon;
            RequiredFieldValidator.ErrorMessage = RsAlerts.NameEmpty;
        }

        protected override void SetTitles()
        {
            lblTitle.Text = RsFieldLabels.AddRecordTo;
            lblTableName.Text = RsTableNames.CustomMessageTypes;
        }

        #endregion Methods

        #region Private methods

        private void OnAddButtonClick(object sender, EventArgs e)
        {
            // Stops when any validator failed, such as the required name or the uniqueness check,
            // so nothing is saved and the form shows its errors.
            if (!Page.IsValid)
            {
                return;
            }

            // Only ThreadAbortException is caught, which a redirect that ends the response can
            // raise; any other error from the save leaves this method.
            try
            {
                var customMesssgeTyeDef = new CustomMessageTypeDefinition(NameTextBox.Text, IconTextBox.Text, UrlTextBox.Text);
                AdministrationService.AddSystemDefinition(customMesssgeTyeDef, this.TableId);
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Page move has been aborted for some reason.
            }
        }

        #endregion Methods

        #region Events
        
        protected void OnNameServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // Valid only if no existing name matches when case is ignored: with a type named
            // "Alert" stored, the input "ALERT" fails, and with none stored any name passes.
            args.IsValid = !CustomMessageTypeDefinition.GetCustomMessageTypes(DefinitionService.DataManager).Any(d => string.Compare(d.Name, args.Value, true) == 0);
        }

        #endregion
    }
}
