/*
 * Edits the settings of a REST service consumer: base URL, credentials, a client configuration
 * XML, the consumer's name and the XML schemas of its service description. The description and the
 * definition live on the naming container, which the control reaches through the lazily filled
 * provider field. The first request fills in defaults in OnLoad, and the first pre-render binds
 * the schema repeater and base URL and then sets Initialized in view state, so later postbacks
 * keep what the user entered. The schema add, edit and delete handlers work on a serialized copy
 * of the description: they change its schema list and the imports of a default schema, store the
 * copy back and rebind the repeater. A rename rewrites the matching endpoint in the configuration
 * text and the port type, binding, service and port names in the description.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services.Description;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using SelleZo.Sequence.Design.Web.UI.Security;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.ServiceModel.Web;
using SelleZo.Sequence.Utility;
using UI = SelleZo.Sequence.Design.Web.UI;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
    using Service = System.Web.Services.Description.Service; // not the designer's Web.UI.Service namespace

    public class RestServiceConsumerPropertiesEditor : SequenceUserControl
    {
        /// <summary>
        /// Filled on first use of any design property by casting NamingContainer with "as"; the
        /// control must sit inside a container implementing IRestServiceConsumerDefinitionState, or
        /// those properties throw NullReferenceException.
        /// </summary>
        private IRestServiceConsumerDefinitionState provider;

        #region Controls

        protected Label BaseUrlLabel;
        protected TextBox BaseUrlTextBox;
        protected RequiredFieldValidator BaseUrlTextBoxRequiredValidator;
        protected Label UseCredentialLabel;
        protected CheckBox UseCredentialsCheckBox;
        protected Label CredentialTypeLabel;
        protected DropDownList CredentialTypeDropDownList;
        protected Label CredentialNameLabel;
        protected TextBox CredentialNameTextBox;
        protected CustomValidator CredentialsNameRequired;
        protected Button CredentialNameButton;
        protected Label CustomConfigLabel;
        protected CheckBox ApplyCustomConfigurationCheckBox;
        protected TextBox CustomConfigHidden;
        protected Button ApplyCustomConfigButton;
        protected Label NameLabel;
        protected TextBox NameTextBox;
        protected HiddenField CurrentNameHidden;
        protected RequiredFieldValidator NameTextBoxRequiredValidator;
        protected CustomValidator NameTextBoxNameExistsValidator;
        protected RegularExpressionValidator NameSpecialCharacter;
        protected Label SchemasLabel;
        protected Repeater SchemasRepeater;
        protected HiddenField AddNewSchemaHidden;
        protected LinkButton AddNewEmptySchemaLinkButton;

        #endregion

        #region Design Properties

        /// <summary>
        /// The setter replaces the description held by the container; the schema handlers commit
        /// their edited copies through it, while the base URL and rename handlers change the
        /// returned object in place.
        /// </summary>
        private ServiceDescription ServiceDescription
        {
            get
            {
                if (this.provider == null)
                {
                    this.provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                return this.provider.ServiceDescription;
            }
            set
            {
                if (this.provider == null)
                {
                    this.provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                this.provider.ServiceDescription = value;
            }
        }

        private string TargetNamespace
        {
            get
            {
                if (this.provider == null)
                {
                    this.provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                return this.provider.TargetNamespace;
            }
        }

        private bool IsNew
        {
            get
            {
                if (this.provider == null)
                {
                    this.provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                return this.provider.IsNew;
            }
        }

        private ServiceConsumerDefinition Definition
        {
            get
            {
                if (this.provider == null)
                {
                    this.provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                return this.provider.Definition;
            }
        }

        /// <summary>
        /// False on the first request and set to true at the end of the first OnPreRender; it gates
        /// the one-time setup in OnLoad and OnPreRender so that postbacks keep user edits.
        /// </summary>
        private bool Initialized
        {
            get
            {
                return ViewState.Get<bool>("Initialized");
            }
            set
            {
                ViewState.Set("Initialized", value);
            }
        }


        internal string BaseUrl
        {
            get
            {
                return this.BaseUrlTextBox.Text;
            }
            set
            {
                this.BaseUrlTextBox.Text = value;
            }
        }

        internal bool UseCredential
        {
            get
            {
                return this.UseCredentialsCheckBox.Checked;
            }
            set
            {
                this.UseCredentialsCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Returns None whenever the credentials box is unchecked, whatever the drop-down shows;
        /// otherwise it parses the selected item as an enum name, which holds because OnLoad binds
        /// the list from the enum's own values.
        /// </summary>
        internal SelleZo.Sequence.Security.CredentialType CredentialType
        {
            get
            {
                return this.UseCredentialsCheckBox.Checked ? (SelleZo.Sequence.Security.CredentialType)Enum.Parse(typeof(SelleZo.Sequence.Security.CredentialType), this.CredentialTypeDropDownList.SelectedValue) : SelleZo.Sequence.Security.CredentialType.None;
            }
            set
            {
                this.CredentialTypeDropDownList.TrySetSelectedValue(value.ToString());
            }
        }

        internal string CredentialName
        {
            get
            {
                return this.CredentialNameTextBox.Text;
            }
            set
            {
                this.CredentialNameTextBox.Text = value;
            }
        }

        internal bool ApplyCustomConfig
        {
            get
            {
                return this.ApplyCustomConfigurationCheckBox.Checked;
            }
            set
            {
                this.ApplyCustomConfigurationCheckBox.Checked = value;
            }
        }

        internal string CustomConfiguration
        {
            get
            {
                return this.CustomConfigHidden.Text;
            }
            set
            {
                this.CustomConfigHidden.Text = value;
            }
        }

        /// <summary>
        /// Also stores the value in CurrentNameHidden, which OnNameTextBoxTextChanged reads as the
        /// previous name when it looks up the endpoint to rename.
        /// </summary>
        internal string Name
        {
            get
            {
                return this.NameTextBox.Text;
            }
            set
            {
                this.NameTextBox.Text = value;
                this.CurrentNameHidden.Value = value;
            }
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // After the first render the configuration, checkbox and credential list are left as
            // posted back, so user changes are not overwritten.
            if (this.Initialized) return;
            // Default client configuration: a webHttpBinding endpoint with an endpoint behavior
            // that adds a custom-headers extension with an empty headers list, two binding
            // variants that use Windows transport credentials, and a WSDL import extension.
            this.CustomConfigHidden.Text =
                "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" +
                "<configuration>\r\n" +
                "    <system.serviceModel>\r\n" +
                "        <extensions>\r\n" +
                "            <behaviorExtensions>\r\n" +
                "                <add name=\"insertCustomHeaders\" type=\"SelleZo.Sequence.ServiceModel.Web.RestServiceInsertCustomHeadersExtension, SelleZo.Sequence.ServiceModel, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1\" />\r\n" +
                "            </behaviorExtensions>\r\n" +
                "        </extensions>\r\n" +
                "        <client>\r\n" +
                "            <endpoint name=\"WebHttpBinding_SequenceRest\"\r\n" +
                "                    binding=\"webHttpBinding\" bindingConfiguration=\"WebHttpBinding\"\r\n" +
                "                    behaviorConfiguration=\"webBehavior\"\r\n" +
                "                    contract=\"ISequenceRestService\">\r\n" +
                "            </endpoint>\r\n" +
                "            <metadata>\r\n" +
                "                <wsdlImporters>\r\n" +
                "                    <extension type=\"SelleZo.Sequence.ServiceModel.Web.RestWsdlImportExtension, SelleZo.Sequence.ServiceModel, Version=8.0.0.0, Culture=neutral,PublicKeyToken=0a1a1b90c1c5dca1\" />\r\n" +
                "                </wsdlImporters>\r\n" +
                "            </metadata>\r\n" +
                "        </client>\r\n" +
                "        <bindings>\r\n" +
                "            <webHttpBinding>\r\n" +
                "                <binding name=\"WebHttpBinding\">\r\n" +
                "                    <security mode=\"TransportCredentialOnly\">\r\n" +
                "                        <transport clientCredentialType=\"Windows\"></transport>\r\n" +
                "                    </security>\r\n" +
                "                </binding>\r\n" +
                "                <binding name=\"WebHttpsBinding\">\r\n" +
                "                    <security mode=\"Transport\">\r\n" +
                "                        <transport clientCredentialType=\"Windows\"></transport>\r\n" +
                "                    </security>\r\n" +
                "                </binding>\r\n" +
                "            </webHttpBinding>\r\n" +
                "        </bindings>\r\n" +
                "        <behaviors>\r\n" +
                "            <endpointBehaviors>\r\n" +
                "                <behavior name=\"webBehavior\">\r\n" +
                "                    <webHttp />\r\n" +
                "                    <insertCustomHeaders>\r\n" +
                "                        <headers>\r\n" +
                "                        </headers>\r\n" +
                "                    </insertCustomHeaders>\r\n" +
                "                </behavior>\r\n" +
                "            </endpointBehaviors>\r\n" +
                "        </behaviors>\r\n" +
                "    </system.serviceModel>\r\n" +
                "</configuration>";
            // The custom configuration is switched on by default, matching the default text
            // written above.
            this.ApplyCustomConfigurationCheckBox.Checked = true;

            // None is left out of the list because an unchecked credentials box already stands for
            // None in the CredentialType getter.
            this.CredentialTypeDropDownList.DataSource = Enum.GetValues(typeof(SelleZo.Sequence.Security.CredentialType)).Cast<SelleZo.Sequence.Security.CredentialType>().Where(ct => ct != SelleZo.Sequence.Security.CredentialType.None);
            this.CredentialTypeDropDownList.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Exposes these controls to client script by their client ids; the dialogs and startup
            // scripts below work on them in the browser.
            this.RegisterControlOnClient(this.UseCredentialsCheckBox);
            this.RegisterControlOnClient(this.CredentialTypeDropDownList);
            this.RegisterControlOnClient(this.CredentialNameTextBox);
            this.RegisterControlOnClient(this.CredentialNameButton);
            this.RegisterControlOnClient(this.ApplyCustomConfigurationCheckBox);
            this.RegisterControlOnClient(this.ApplyCustomConfigButton);
            this.RegisterControlOnClient(this.CustomConfigHidden);
            this.RegisterControlOnClient(this.AddNewSchemaHidden.ClientID, AddNewSchemaHidden);

            // The credential name box cannot be typed into, so this modal run-as dialog is how a
            // name gets in; it writes into the box on the client and cancels the postback of the
            // click.
            this.CredentialNameButton.OnClientClick = UIExtensions.GetShowModalDialogReference(Page.ClientScript, new RunAsListWizardOptions(this)
            {
                ClientValueControl = this.CredentialNameTextBox.ClientID,
                CancelPostBack = true
            });
            // Opens the configuration editor dialog on the hidden configuration text, 80 columns
            // wide, writing the result back on the client without posting back.
            this.ApplyCustomConfigButton.OnClientClick = UIExtensions.GetShowModalDialogReference(Page.ClientScript, new WcfConfigEditorOptions(this)
            {
                ClientValueControl = this.CustomConfigHidden.ClientID,
                CancelPostBack = true,
                Columns = 80,
                PageTitle = "REST Client Configuration Editor"
            });

            // One-time binding from the container's description: the schema list and the base URL
            // taken from the first service's first port.
            if (!this.Initialized)
            {
                SchemasRepeater.DataSource = CreateSchemaRepeaterDataItem();
                SchemasRepeater.DataBind();

                this.BaseUrlTextBox.Text = GetBaseUrl();
                this.Initialized = true;
            }

            // The new-schema wizard writes the schema XML into AddNewSchemaHidden and, with
            // CancelPostBack false, lets the page post back so the new value reaches the server.
            RestServiceConsumerSchemaWizardOptions newSchemaWizardOptions = new RestServiceConsumerSchemaWizardOptions(this)
            {
                CancelPostBack = false,
                ClientValueControl = AddNewSchemaHidden.ClientID
            };
            AddNewEmptySchemaLinkButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), newSchemaWizardOptions);

            // Only when unchecked, the client function OnUseCredentialsCheckBoxClicked runs after
            // the page loads, so the fields tied to the checkbox are shown in the unchecked state
            // after every render.
            if (!this.UseCredentialsCheckBox.Checked)
            {
                ScriptManager.RegisterStartupScript(Page, typeof(Page), "OnUseCredentialsCheckBoxClicked",
                    "OnUseCredentialsCheckBoxClicked();", true);
            }

            // Same pattern for the custom configuration checkbox and its own client function.
            if (!this.ApplyCustomConfigurationCheckBox.Checked)
            {
                ScriptManager.RegisterStartupScript(Page, typeof(Page), "OnApplyCustomConfigCheckBoxClicked", "OnApplyCustomConfigCheckBoxClicked();", true);
            }

            this.NameSpecialCharacter.ErrorMessage = RsAlerts.NameSpecialCharacter2;
        }

        /// <summary>
        /// Lists every schema except those in the provider's target namespace; each is named by its
        /// target namespace, or "Anonymous Schema n" counting from 0 when it has none. Example:
        /// schemas with namespaces T, empty, urn:b, empty give items "Anonymous Schema 0", "urn:b",
        /// "Anonymous Schema 1".
        /// </summary>
        private IEnumerable<SchemaRepeaterDataItem> CreateSchemaRepeaterDataItem()
        {
            int anonymousSchemaCount = 0;
            return ServiceDescription.Types.Schemas.Where(s => s.TargetNamespace != TargetNamespace).Select(r => new SchemaRepeaterDataItem(r, string.IsNullOrEmpty(r.TargetNamespace) ? String.Format("Anonymous Schema {0}", anonymousSchemaCount++) : r.TargetNamespace));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Set at render time, after view state is saved, so the browser shows the box
            // read-only while a postback still accepts the value the dialog's script wrote into
            // it.
            this.CredentialNameTextBox.ReadOnly = true;
            base.Render(writer);
        }

        /// <summary>
        /// Valid unless credentials are on, the type is "Store" and the name is empty. Example:
        /// checked, Store, empty name is invalid; checked, another type, empty name is valid.
        /// </summary>
        protected void OnCredentialsNameRequiredServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            if (this.UseCredentialsCheckBox.Checked &&
                this.CredentialTypeDropDownList.SelectedValue == "Store")
            {
                args.IsValid = (this.CredentialNameTextBox.Text.Length > 0);
            }
        }


        /// <summary>
        /// Names are compared case-insensitively with the invariant culture, so "Orders" clashes
        /// with "orders"; an existing definition is excluded by Id, so keeping its own name passes.
        /// </summary>
        protected void OnNameTextBoxNameExistsValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.IsNew)
            {
                args.IsValid = !ServiceConsumerDefinition.GetRestServiceConsumers(this).Any(
                    d => String.Compare(d.Name, args.Value, true, CultureInfo.InvariantCulture) == 0);
            }
            else
            {
                args.IsValid =
                    !ServiceConsumerDefinition.GetRestServiceConsumers(this).Any(
                        d => d.Id != this.Definition.Id &&
                             String.Compare(d.Name, args.Value, true, CultureInfo.InvariantCulture) == 0);
            }
        }

        /// <summary>
        /// Wires each row's edit button to a schema wizard that writes into that row's
        /// SchemaXmlHidden, fills the hidden field with the serialized schema and shows the display
        /// name, which the edit handler later reads as the schema's current namespace.
        /// </summary>
        protected void OnSchemasRepeaterItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            SchemaRepeaterDataItem dataItem = (SchemaRepeaterDataItem)e.Item.DataItem;

            TextBox schemaNamespace = UIExtensions.FindControl<TextBox>(e.Item, "SchemaNamespaceTextBox");
            Button schemaEditButton = UIExtensions.FindControl<Button>(e.Item, "SchemaEditButton");
            HiddenField schemaXmlHidden = UIExtensions.FindControl<HiddenField>(e.Item, "SchemaXmlHidden");

            RestServiceConsumerSchemaWizardOptions schemaWizardOptions = new RestServiceConsumerSchemaWizardOptions(this)
            {
                CancelPostBack = false,
                ClientValueControl = schemaXmlHidden.ClientID
            };
            schemaEditButton.OnClientClick = UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), schemaWizardOptions);

            schemaXmlHidden.Value = ReadSchemaXml(dataItem.Schema);
            schemaNamespace.Text = dataItem.Name;
        }

        protected void OnBaseUrlTextBoxTextChanged(object sender, EventArgs e)
        {
            // The base URL is kept as a SOAP address extension on the first port of the first
            // service, the same place GetBaseUrl reads it from.
            SoapAddressBinding address = (SoapAddressBinding)ServiceDescription.Services[0].Ports[0].Extensions.Find(typeof(SoapAddressBinding));

            string baseUrl = BaseUrlTextBox.Text.Trim();

            // Updates the existing address in place, or adds one when the port has none yet.
            if (address != null)
            {
                address.Location = baseUrl;
            }
            else
            {
                ServiceDescription.Services[0].Ports[0].Extensions.Add(new SoapAddressBinding()
                {
                    Location = baseUrl
                });
            }
        }

        /// <summary>
        /// Replaces the schema of one repeater row with the XML the wizard wrote into its hidden
        /// field.
        /// </summary>
        protected void OnSchemaXmlHiddenValueChanged(object sender, EventArgs e)
        {
            HiddenField currentHidden = (HiddenField)sender;
            // The hidden field's naming container is the repeater row, which gives both the row
            // index and the row's namespace box.
            RepeaterItem schemaItem = (RepeaterItem)currentHidden.NamingContainer;
            TextBox schemaNamespaceTextBox = UIExtensions.FindControl<TextBox>(schemaItem, "SchemaNamespaceTextBox");

            ServiceDescription newDescription = null;
            try
            {
                XmlSchema newSchema;

                // An empty value is rejected with a message; the finally block still rebinds the
                // repeater.
                if (String.IsNullOrEmpty(currentHidden.Value))
                {
                    GetService<IUIService>().ShowMessage(DesignRs.ExRestConsumerSchemaInvalid);
                    return;
                }

                // The validation handler throws on warnings and errors alike, so a malformed or
                // questionable schema ends in the XmlSchemaException catch and its message is
                // shown.
                using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(currentHidden.Value)))
                {
                    ms.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    newSchema = XmlSchema.Read(ms, SchemaValidationEventHandler);
                }

                if (newSchema == null)
                    return;

                string currentSchemaNamespace = schemaNamespaceTextBox.Text;
                // Rejects the new namespace only if a schema other than the one being edited
                // already uses it. Example: changing urn:a to urn:b while urn:b exists is refused;
                // keeping urn:a passes because that schema is excluded.
                if (ServiceDescription.Types.Schemas.Any(s=> s.TargetNamespace != currentSchemaNamespace && s.TargetNamespace == newSchema.TargetNamespace))
                {
                    GetService<IUIService>().ShowMessage(String.Format(CultureInfo.InvariantCulture, DesignRs.ExRestConsumerSchemaExists, newSchema.TargetNamespace));
                    return;
                }

                // Edits go to a copy; the container's description is replaced only in the finally
                // block.
                newDescription = CopyServiceDescription(this.ServiceDescription);

                XmlSchema defaultSchema = GetDefaultSchema(newDescription.Types.Schemas);
                // SingleOrDefault throws if two imports share the old namespace; that lands in the
                // general catch and shows the invalid-schema message.
                XmlSchemaImport importedSchema = defaultSchema.Includes.OfType<XmlSchemaImport>().SingleOrDefault(s => s.Namespace == currentSchemaNamespace);
                if (importedSchema != null)
                    defaultSchema.Includes.Remove(importedSchema);

                // Repeater row n maps to schema n+1, so the schema the repeater leaves out is
                // taken to be first in the collection.
                newDescription.Types.Schemas.RemoveAt(schemaItem.ItemIndex + 1);
                newDescription.Types.Schemas.Insert(schemaItem.ItemIndex + 1, newSchema);

                // The replacement import carries only the namespace of the new schema, added to
                // the default schema's includes.
                XmlSchemaImport newIncludeSchema = new XmlSchemaImport();
                newIncludeSchema.Namespace = newSchema.TargetNamespace;
                defaultSchema.Includes.Add(newIncludeSchema);
            }
            catch (XmlSchemaException ex)
            {
                GetService<IUIService>().ShowMessage(ex.Message);
            }
            catch (Exception)
            {
                GetService<IUIService>().ShowMessage(DesignRs.ExRestConsumerSchemaInvalid);
            }
            finally
            {
                // Stores newDescription once it has been created; the early returns above happen
                // before that, so they leave the stored description as it was.
                if (newDescription != null)
                {
                    this.ServiceDescription = CopyServiceDescription(newDescription);
                }

                // Rebinding always runs, so the rows reflect the stored description after success
                // or failure.
                SchemasRepeater.DataSource = CreateSchemaRepeaterDataItem();
                SchemasRepeater.DataBind();
            }
        }

        /// <summary>
        /// Appends the schema the new-schema wizard posted back in AddNewSchemaHidden; an empty
        /// value does nothing.
        /// </summary>
        protected void OnAddNewSchemaHiddenValueChanged(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(AddNewSchemaHidden.Value))
            {
                try
                {
                    XmlSchema newSchema;
                    using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(AddNewSchemaHidden.Value)))
                    {
                        ms.Flush();
                        ms.Seek(0, SeekOrigin.Begin);
                        newSchema = XmlSchema.Read(ms, SchemaValidationEventHandler);
                    }

                    ServiceDescription newDescription = CopyServiceDescription(this.ServiceDescription);
                    // The new import names the target namespace of the schema. The delete
                    // handler finds imports by that namespace.
                    XmlSchemaImport importedSchema = new XmlSchemaImport();
                    // The import holds both the parsed schema object and its target namespace.
                    importedSchema.Schema = newSchema;
                    importedSchema.Namespace = newSchema.TargetNamespace;
                    GetDefaultSchema(newDescription.Types.Schemas).Includes.Add(importedSchema);
                    // Appended at the end, so the new schema shows as the last repeater row.
                    newDescription.Types.Schemas.Add(newSchema);
                    this.ServiceDescription = CopyServiceDescription(newDescription);

                    SchemasRepeater.DataSource = CreateSchemaRepeaterDataItem();
                    SchemasRepeater.DataBind();
                }
                catch (XmlSchemaException ex)
                {
                    GetService<IUIService>().ShowMessage(ex.Message);
                }
                catch (Exception)
                {
                    GetService<IUIService>().ShowMessage(DesignRs.ExRestConsumerSchemaInvalid);
                }
                finally
                {
                    // Cleared in every outcome, so the next dialog result starts from an empty
                    // field.
                    AddNewSchemaHidden.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Handles only the "Delete" command; other commands return at once.
        /// </summary>
        protected void OnSchemasRepeaterItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName != "Delete") return;

            ServiceDescription newDescription = null;
            try
            {
                newDescription = CopyServiceDescription(this.ServiceDescription);
                // Same n+1 mapping from repeater row to schema index as in the edit handler.
                XmlSchema schemaToRemove = newDescription.Types.Schemas[e.Item.ItemIndex + 1];
                if (schemaToRemove != null)
                {
                    XmlSchema defaultSchema = GetDefaultSchema(newDescription.Types.Schemas);
                    // The import is matched by the target namespace of the schema being removed.
                    XmlSchemaImport importedSchema =
                        defaultSchema.Includes.OfType<XmlSchemaImport>().FirstOrDefault(t => t.Namespace == schemaToRemove.TargetNamespace);
                    if (importedSchema !=null) 
                        defaultSchema.Includes.Remove(importedSchema);

                    newDescription.Types.Schemas.RemoveAt(e.Item.ItemIndex + 1);
                }
            }
            catch (XmlSchemaException ex)
            {
                string message = String.Format(CultureInfo.InvariantCulture, DesignRs.ExRestConsumerSchemaDeletionXmlError, ex.Message);
                GetService<IUIService>().ShowMessage(message);
            }
            catch (Exception)
            {
                GetService<IUIService>().ShowMessage(DesignRs.ExRestConsumerSchemaInvalid);
            }
            finally
            {
                if (newDescription != null)
                {
                    this.ServiceDescription = CopyServiceDescription(newDescription);
                }

                SchemasRepeater.DataSource = CreateSchemaRepeaterDataItem();
                SchemasRepeater.DataBind();
            }
        }

        /// <summary>
        /// Renames the consumer in the configuration text, in the service description and in the
        /// definition, all from NameTextBox.
        /// </summary>
        protected void OnNameTextBoxTextChanged(object sender, EventArgs e)
        {
            //Configuration
            XDocument xmlDoc = new XDocument();
            // The configuration text is parsed through the project's
            // XmlReaderUtil.CreateSafeXmlReader helper.
            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(this.CustomConfigHidden.Text)))
            {
                xmlDoc = XDocument.Load(reader);
            }

            // Looks for the endpoint named after the previous name. Example: renaming "Orders" to
            // "Sales" turns endpoint "OrderswebHttpBinding" into "SaleswebHttpBinding" with
            // contract "Sales"; if none matches, the text is rewritten unchanged.
            XElement myElement = xmlDoc.Root.Descendants("endpoint").FirstOrDefault(
                    el => el.Attribute("name").Value == CurrentNameHidden.Value + "webHttpBinding");

            if (myElement != null)
            {
                myElement.Attribute("name").Value = NameTextBox.Text + "webHttpBinding";
                myElement.Attribute("contract").Value = NameTextBox.Text;
            }

            // Updated right away so the next rename finds the endpoint by its new name.
            CurrentNameHidden.Value = NameTextBox.Text;
            this.CustomConfigHidden.Text = xmlDoc.ToString();

            // Service Description
            string oldName = this.Definition.Name;
            this.ServiceDescription.Name = NameTextBox.Text + "Type";

            // With "Orders" to "Sales": port type Orders becomes Sales, binding
            // OrderswebHttpBinding becomes SaleswebHttpBinding and points to port type Sales in
            // the target namespace.
            this.ServiceDescription.PortTypes[oldName].Name = NameTextBox.Text;
            Binding restBinding = this.ServiceDescription.Bindings[oldName + "webHttpBinding"];
            restBinding.Name = NameTextBox.Text + "webHttpBinding";
            restBinding.Type = new XmlQualifiedName(NameTextBox.Text, this.TargetNamespace);

            // Service OrdersType becomes SalesType, and its port OrderswebHttpBinding becomes
            // SaleswebHttpBinding, bound to the renamed binding.
            Service restService = this.ServiceDescription.Services[oldName + "Type"];
            restService.Name = NameTextBox.Text + "Type";
            Port restPort = restService.Ports[oldName + "webHttpBinding"];
            restPort.Name = NameTextBox.Text + "webHttpBinding";
            restPort.Binding = new XmlQualifiedName(restBinding.Name, this.TargetNamespace);

            this.Definition.Name = NameTextBox.Text;
        }

        #region Service Logic

        /// <summary>
        /// Writes the description to a stream and reads it back, giving a separate object graph, so
        /// edits to the copy leave the source untouched.
        /// </summary>
        private ServiceDescription CopyServiceDescription(ServiceDescription sourceDescription)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                sourceDescription.Write(ms);
                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                return ServiceDescription.Read(ms);
            }
        }

        /// <summary>
        /// Renames the first service to the given name, its first port to that name plus
        /// "webHttpBinding", and the first binding and first port type to that name plus "Soap",
        /// with the port and binding referring to those names in the target namespace.
        /// </summary>
        void RenameService(string serviceName)
        {
            string targetNamespace = TargetNamespace;

            Service service = ServiceDescription.Services[0];
            service.Name = serviceName;
            Port port = service.Ports[0];
            port.Name = serviceName + "webHttpBinding";
            port.Binding = new XmlQualifiedName(serviceName + "Soap", targetNamespace);

            Binding binding = ServiceDescription.Bindings[0];
            binding.Name = serviceName + "Soap";
            binding.Type = new XmlQualifiedName(serviceName + "Soap", targetNamespace);
            ServiceDescription.PortTypes[0].Name = serviceName + "Soap";
        }

        /// <summary>
        /// Returns the location of the first service's first port address, or an empty string when
        /// there is none.
        /// </summary>
        private string GetBaseUrl()
        {
            SoapAddressBinding address = (SoapAddressBinding) this.ServiceDescription.Services[0].Ports[0].Extensions.Find(typeof(SoapAddressBinding));
            return address != null ? address.Location : String.Empty;
            
        }

        #endregion

        #region Static Helpers

        /// <summary>
        /// Treats warnings the same as errors: the exception is thrown out of XmlSchema.Read to the
        /// caller's XmlSchemaException catch.
        /// </summary>
        private static void SchemaValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning || e.Severity == XmlSeverityType.Error)
                throw e.Exception;
        }

        /// <summary>
        /// First throws when no schema has this namespace; the handlers' general catch blocks turn
        /// that into the invalid-schema message.
        /// </summary>
        private static XmlSchema GetDefaultSchema(XmlSchemas schemas)
        {
            return
                schemas.OfType<XmlSchema>()
                    .First(s => s.TargetNamespace == "http://schemas.sellezo.com/sequence/2014/07/servicemodel/rest/");
        }

        /// <summary>
        /// Serializes the schema to a string for the row's hidden field; the stream is rewound
        /// before reading so the whole text is returned.
        /// </summary>
        private static string ReadSchemaXml(XmlSchema schema)
        {
            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                schema.Write(ms);
                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(ms))
                {
                    return sr.ReadToEnd();
                }
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
        }

        #endregion

        #region Nested type: SchemaRepeaterDataItem

        /// <summary>
        /// Pairs a schema with the name shown in its repeater row.
        /// </summary>
        private class SchemaRepeaterDataItem
        {
            public SchemaRepeaterDataItem(XmlSchema schema, string name)
            {
                Schema = schema;
                Name = name;
            }

            public XmlSchema Schema { get; private set; }
            public string Name { get; private set; }
        }

        #endregion
    }
}
