/*
 * Edits one custom message type. The definition is loaded by Id once and kept in view state, so
 * later postbacks work on the stored definition. LoadData copies it into the text boxes, and
 * Update writes the boxes back and saves it through the administration service. Types whose ids
 * are in a fixed list are shown read-only with the update button hidden. The name must differ,
 * ignoring case, from the name of every other type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Tables
{
    public partial class UpdateCustomMessageType : TableUpdateBasePage
    {
		/// <summary>
		/// Ids in this list lock the whole form in OnPreRender; any other type stays editable.
		/// </summary>
		readonly List<Guid> systemTypes = new List<Guid>()
			{
				new Guid("F883F524-2707-4959-8713-08B4D504B238"),
				new Guid("100215E0-AB4C-4D11-BB7C-0FC313248895"),
				new Guid("E966270A-8759-45CD-B222-3CAB5A7F0DB0"),
				new Guid("E993B9F3-3A3F-4DE6-B38B-A086A1729CA1"),
				new Guid("67244068-B77E-410D-B26D-E34A607514FD")
			};

        /// <summary>
        /// Every read goes through EnsureDefinition, so the first access loads the definition from
        /// the data manager.
        /// </summary>
        public CustomMessageTypeDefinition Definition
        {
            get
            {
                EnsureDefinition();
                return ViewState.Get<CustomMessageTypeDefinition>("Definition");
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Wired on every request, because event handlers are not kept between postbacks.
            Master.UpdateButtonClick += OnUpdateButtonClick;
        }

        void OnUpdateButtonClick(object sender, EventArgs e)
        {
            // Returns before Definition is touched when validation failed, so nothing is changed
            // or saved.
            if (!Page.IsValid)
                return;

            // Update object values
            Definition.Name = NameTextBox.Text;
            Definition.Url = UrlTextBox.Text;
            Definition.Icon = IconTextBox.Text;

            try
            {
                AdministrationService.UpdateSystemDefinition(Definition, TableId);
                RedirectDataViewPage();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Ignore this exception. This is by design and is caused by
                // Response.Redirect() method.
            }
        }

        void EnsureDefinition()
        {
            // A load happens only while the view state entry is missing; if GetCustomType yields
            // null, the lookup repeats on each access.
            if (ViewState.Get<CustomMessageTypeDefinition>("Definition") == null)
            {
                var retval = CustomMessageTypeDefinition.GetCustomType(DefinitionService.DataManager, Id);
                ViewState.Set("Definition", retval);
            }
        }

        protected override void LoadData()
        {
            base.LoadData();

            // The id is shown but never read back on update, so edits to that box are dropped.
            IdTextBox.Text = Definition.Id.ToString();
            NameTextBox.Text = Definition.Name;
            UrlTextBox.Text = Definition.Url;
            IconTextBox.Text = Definition.Icon;
        }

        protected override void SetTitles()
        {
            base.SetTitles();

            lblTitle.Text = RsFieldLabels.UpdateTable;
            lblTableName.Text = RsTableNames.CustomMessageTypes;
        }

        protected override void SetLabels()
        {
            base.SetLabels();

            NameLabel.Text = RsFieldLabels.Name;
            IdLabel.Text = RsFieldLabels.TypeId;
            UrlLabel.Text = RsFieldLabels.Url;
            IconLabel.Text = RsFieldLabels.Icon;

            NameRequiredFieldValidator.ErrorMessage = RsAlerts.NameEmpty;
            NameSpecialCharacter.ErrorMessage = RsAlerts.NameSpecialCharacter2;
            NameCustomValidator.ErrorMessage = RsAlerts.NameUnique;
        }

        protected override void RegisterJavascriptVariables()
        {
            var buffer = new StringBuilder();

            buffer.Append("<script type=\"text/javascript\">\n<!--\n\t");
            // Defines a client-side nameEmpty variable for page script, written straight into the
            // response.
            buffer.AppendFormat("var nameEmpty = \"{0}\";\n\t", RsAlerts.NameEmpty);
            buffer.Append("//-->\n</script>\n");

            Response.Write(buffer.ToString());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RegisterControlOnClient(NameTextBox);

            // Disable OK button for system type, 
            if (systemTypes.Any(g => g == Definition.Id))
            {
                // For system types every input is disabled as well, so the page becomes view-only.
                Master.UpdateButtonVisible = false;
                IdTextBox.Enabled = false;
                NameTextBox.Enabled = false;
                UrlTextBox.Enabled = false;
                IconTextBox.Enabled = false;
            }
        }

        protected void OnNameServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // Skipping the type's own Id lets it keep its current name; only another type with the
            // same name, in any case, fails.
            args.IsValid = !(CustomMessageTypeDefinition.GetCustomMessageTypes(DefinitionService.DataManager)).Any(
                delegate(CustomMessageTypeDefinition d) { return (d.Id != Id && string.Compare(d.Name, args.Value, true) == 0); });
        }
    }
}
