using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
    /// <summary>
    /// Editor of one web service consumer: its name and the discovery URL its service description
    /// is read from, with the credentials the discovery uses. Discover reads the description
    /// (through the web services part's discovery session) into the definition; Save stores it in
    /// the consumers table. Its state lives in ViewState. The WCF consumer's editor is
    /// <see cref="ServiceModel.WcfConsumerDisco"/>.
    /// </summary>
    public class WsConsumerDisco : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        protected TextBox NameTextBox;
        protected TextBox DiscoveryUrlTextBox;
        protected Button DiscoveryUrlButton;
        protected CheckBox UseCredentialsCheckBox;
        protected DropDownList CredentialTypeDropDownList;
        protected TextBox CredentialNameTextBox;

        public override Guid SystemTableId
        {
            // The web service consumers' system table.
            get { return new Guid("e1e33b70-8261-441f-af3a-f3597cf9308a"); }
        }

        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get { return NameTextBox; }
        }

        public WebServiceConsumerDefinition Definition
        {
            get { return ViewState.Get<WebServiceConsumerDefinition>("Definition"); }
            set { ViewState["Definition"] = value; }
        }

        public bool IsNew
        {
            get { return ViewState["IsNew"] != null && (bool)ViewState["IsNew"]; }
            set { ViewState["IsNew"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DiscoveryUrlButton != null)
            {
                DiscoveryUrlButton.Click += OnDiscoveryUrlButtonClick;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack && Definition != null)
            {
                NameTextBox.Text = Definition.Name;
                DiscoveryUrlTextBox.Text = Definition.DiscoveryUrl;
            }

            base.OnPreRender(e);
        }

        /// <summary>Reads the service description at the discovery URL into the definition.</summary>
        protected void OnDiscoveryUrlButtonClick(object sender, EventArgs e)
        {
            Discover();
        }

        private void Discover()
        {
            var options = new WebServiceDiscoveryOptions();
            if (UseCredentialsCheckBox != null && UseCredentialsCheckBox.Checked && CredentialTypeDropDownList != null)
            {
                options.CredentialType = (CredentialType)Enum.Parse(typeof(CredentialType), CredentialTypeDropDownList.SelectedValue);
                options.CredentialName = CredentialNameTextBox.Text;
            }

            WebServiceDiscoveryResult result = new WebServiceDiscoverySession(this).DiscoverUrl(DiscoveryUrlTextBox.Text.Trim(), options);
            WebServiceConsumerDefinition definition = Definition;
            if (definition == null)
            {
                definition = result.CreateWebServiceConsumer();
            }
            else
            {
                result.UpdateWebServiceConsumer(definition);
            }
            Definition = definition;
        }

        /// <summary>
        /// Stores the consumer: added when new, updated otherwise. A consumer whose description was
        /// never read is read from its discovery URL first.
        /// </summary>
        public void Save()
        {
            if (!Page.IsValid)
            {
                return;
            }

            if (Definition == null || Definition.DiscoveryUrl != DiscoveryUrlTextBox.Text.Trim())
            {
                Discover();
            }
            WebServiceConsumerDefinition definition = Definition;
            if (definition == null)
            {
                throw new InvalidOperationException("No service description was found at " + DiscoveryUrlTextBox.Text);
            }
            definition.Name = NameTextBox.Text.Trim();
            Definition = definition;

            ISystemDefinitionObject definitionObject = ((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject();
            if (IsNew)
            {
                AddSystemDefinitionObject(definitionObject);
                IsNew = false;
            }
            else
            {
                UpdateSystemDefinitionObject(definitionObject);
            }
        }
    }
}
