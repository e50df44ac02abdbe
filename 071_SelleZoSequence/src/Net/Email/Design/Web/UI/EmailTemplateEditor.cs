using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Net.Email.Resources;
using SelleZo.Sequence.Web.Security;
using RsFieldLabels = SelleZo.Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsFieldLabels;
using RsAlerts = SelleZo.Sequence.Net.Email.Design.Web.UI.Tables.Resources.RsAlerts;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    /// <summary>
    /// Editor for one e-mail template (name and template text) of the e-mail templates table, on the
    /// add and update pages of that table, like the SMTP connection editor.
    /// The update page hands a copy of the stored definition; with none the editor adds a new template.
    /// The definition is kept in view state so it survives postbacks.
    /// </summary>
    public class EmailTemplateEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        protected Label NameLabel;
        protected TextBox NameTextBox;
        protected RequiredFieldValidator NameRequiredFieldValidator;
        protected Label TemplateLabel;
        protected TextBox TemplateTextBox;
        protected RequiredFieldValidator TemplateRequiredFieldValidator;

        /// <summary>
        /// The e-mail templates table (EmailTemplateDefinition reads its rows from it).
        /// </summary>
        public override Guid SystemTableId
        {
            get
            {
                return new Guid("5E8EC0BF-CCD2-4CD5-B916-66557C35F694");
            }
        }

        public EmailTemplateDefinition Definition
        {
            get
            {
                return ViewState.Get<EmailTemplateDefinition>("Definition");
            }
            set
            {
                ViewState.Set<EmailTemplateDefinition>("Definition", value);
            }
        }

        private bool Initialized
        {
            get
            {
                return ViewState.Get<bool>("Initialized");
            }
            set
            {
                ViewState.Set<bool>("Initialized", value);
            }
        }

        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get
            {
                return NameTextBox;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                try
                {
                    var definition = Definition;
                    if (definition != null)
                    {
                        NameTextBox.Text = definition.Name;
                        TemplateTextBox.Text = definition.Template;
                    }
                }
                finally
                {
                    Initialized = true;
                }
            }

            NameLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Name);
            TemplateLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Template);
            NameRequiredFieldValidator.ErrorMessage = string.Format(RsAlerts.Required, RsFieldLabels.Name);
            TemplateRequiredFieldValidator.ErrorMessage = string.Format(RsAlerts.Required, RsFieldLabels.Template);
            SpecialCharactersErrorMessage = RsAlerts.NameSpecialCharacter2;

            base.OnPreRender(e);
        }

        /// <summary>
        /// Does nothing when page validation fails. Adds a new template when the editor holds none, else
        /// updates the one it holds.
        /// </summary>
        public void Save()
        {
            if (!Page.IsValid)
            {
                return;
            }

            var definition = Definition;

            if (definition == null)
            {
                definition = new EmailTemplateDefinition(NameTextBox.Text, TemplateTextBox.Text);
                AddSystemDefinitionObject(definition);
                Definition = definition;
            }
            else
            {
                definition.Name = NameTextBox.Text;
                definition.Template = TemplateTextBox.Text;
                UpdateSystemDefinitionObject(definition);
            }
        }
    }
}
