/*
 * Adds a custom message type. Labels and validator messages come from resources. On Add, the page
 * builds a definition from the name, icon and url boxes, stores it through the administration
 * service under the current table, and returns to the table view. A server validator rejects any
 * name that an existing custom type already uses, ignoring case.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Tables
{
    public partial class AddCustomMessageType : TableAddBasePage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The Add button lives on the master page, so the handler is attached on every load,
            // postbacks included, for the click to reach this page.
            Master.AddButtonClick += OnAddButtonClick;
        }

        protected override void SetLabels()
        {
            NameLabel.Text = RsFieldLabels.Name;
            UrlLabel.Text = RsFieldLabels.Url;
            IconLabel.Text = RsFieldLabels.Icon;

            NameRequiredFieldValidator.ErrorMessage = RsAlerts.NameEmpty;
            NameSpecialCharacter.ErrorMessage = RsAlerts.NameSpecialCharacter2;
            NameCustomValidator.ErrorMessage = RsAlerts.NameUnique;
        }

        protected override void SetTitles()
        {
            lblTitle.Text = RsFieldLabels.AddRecordTo;
            lblTableName.Text = RsTableNames.CustomMessageTypes;
        }

        void OnAddButtonClick(object sender, EventArgs e)
        {
            // Stops when any validator failed, the uniqueness check included, so nothing is
            // stored.
            if (!Page.IsValid)
                return;

            try
            {
                var definition = new CustomMessageTypeDefinition(NameTextBox.Text, IconTextBox.Text, UrlTextBox.Text);
                AdministrationService.AddSystemDefinition(definition, TableId);

                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Ignore this exception. This is by design and is caused by
                // Response.Redirect() method.
            }
        }

        protected void OnNameServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // string.Compare with ignoreCase true, so "Alert" clashes with an existing "ALERT".
            args.IsValid = !(CustomMessageTypeDefinition.GetCustomMessageTypes(DefinitionService.DataManager)).Any(
                delegate(CustomMessageTypeDefinition d) { return (string.Compare(d.Name, args.Value, true) == 0); });
        }
    }
}
