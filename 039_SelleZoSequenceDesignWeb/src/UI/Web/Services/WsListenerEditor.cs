using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Services;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
    /// <summary>
    /// Editor of one web service listener: its name, the URL it listens at (the application path
    /// "~/….asmx" that the listener handler factory compares), who may call it (this machine, other
    /// machines) and the service description it offers, read from a discovery URL (through the web
    /// services part's discovery session) into the definition; Save stores it in the listeners
    /// table. Its state lives in ViewState, as <see cref="WsConsumerDisco"/>'s does.
    /// </summary>
    public class WsListenerEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        protected TextBox NameTextBox;
        protected TextBox DiscoveryUrlTextBox;
        protected Button DiscoveryUrlButton;
        protected CheckBox UseCredentialsCheckBox;
        protected DropDownList CredentialTypeDropDownList;
        protected TextBox CredentialNameTextBox;
        protected TextBox UrlTextBox;
        protected CheckBox LocalServerCheckBox;
        protected CheckBox RemoteServerCheckBox;

        public override Guid SystemTableId
        {
            // The web service listeners' system table.
            get { return new Guid("5b0c8f2e-4d7a-4c61-9e3b-a2f1d6c84e17"); }
        }

        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get { return NameTextBox; }
        }

        public WebServiceListenerDefinition Definition
        {
            get { return ViewState.Get<WebServiceListenerDefinition>("Definition"); }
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
                if (UrlTextBox != null)
                {
                    UrlTextBox.Text = Definition.Url;
                }
                LocalServerCheckBox.Checked = (Definition.AccessFlags & WebServiceListenerAccessFlags.LocalServer) != 0;
                RemoteServerCheckBox.Checked = (Definition.AccessFlags & WebServiceListenerAccessFlags.RemoteServer) != 0;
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
            WebServiceListenerDefinition definition = Definition;
            if (definition == null)
            {
                definition = result.CreateWebServiceListener();
                // A listener read for the first time (the add page's) is added when saved.
                IsNew = true;
            }
            else
            {
                result.UpdateWebServiceListener(definition);
            }
            Definition = definition;
        }

        /// <summary>
        /// Stores the listener: added when new, updated otherwise. A listener whose description was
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
            WebServiceListenerDefinition definition = Definition;
            if (definition == null)
            {
                throw new InvalidOperationException("No service description was found at " + DiscoveryUrlTextBox.Text);
            }
            definition.Name = NameTextBox.Text.Trim();
            // The listener answers at its own path of the application; without one given, at "~/<name>.asmx".
            definition.Url = UrlTextBox != null && UrlTextBox.Text.Trim().Length > 0 ? UrlTextBox.Text.Trim() : "~/" + definition.Name + ".asmx";
            // The callers chosen; an in-process proxy's access is kept as the definition holds it.
            definition.AccessFlags = (definition.AccessFlags & WebServiceListenerAccessFlags.InProcess)
                | (LocalServerCheckBox.Checked ? WebServiceListenerAccessFlags.LocalServer : WebServiceListenerAccessFlags.None)
                | (RemoteServerCheckBox.Checked ? WebServiceListenerAccessFlags.RemoteServer : WebServiceListenerAccessFlags.None);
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
