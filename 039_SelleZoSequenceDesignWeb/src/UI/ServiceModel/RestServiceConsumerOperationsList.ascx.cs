/*
 * Lists the operations of the first port type of a ServiceDescription, which it gets from the
 * naming container through IRestServiceConsumerDefinitionState. The description travels to the
 * browser as Base64 in a hidden field. That field is written on every render and read back when
 * its posted value changes, which is how the dialog's result is brought back. The add and edit
 * buttons open the operation wizard with that hidden field as the client value control. Deleting a
 * row removes the operation's schema elements, messages, port type operation and binding
 * operation. A validator requires at least one operation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services.Description;
using System.Xml.Schema;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
    public class RestServiceConsumerOperationsList: SequenceUserControl
    {
        /// <summary>
        /// Resolved from the naming container on first use and then reused. Every read and write of
        /// the description goes through it.
        /// </summary>
        private IRestServiceConsumerDefinitionState provider;

        protected System.Web.UI.WebControls.GridView OperationsGrid;
        protected System.Web.UI.WebControls.LinkButton AddNewOperationLinkButton;
        protected System.Web.UI.WebControls.HiddenField ServiceDescriptionHidden;
        protected System.Web.UI.WebControls.CustomValidator AnyOperationsAddedValidator;

        /// <summary>
        /// The control must sit in a naming container that implements
        /// IRestServiceConsumerDefinitionState, or the provider stays null.
        /// </summary>
        private ServiceDescription ServiceDescription
        {
            get
            {
                if (provider == null)
                {
                    provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                return this.provider.ServiceDescription;
            }
            set
            {
                if (provider == null)
                {
                    provider = NamingContainer as IRestServiceConsumerDefinitionState;
                }
                this.provider.ServiceDescription = value;
            }
        }

        private bool Initialized
        {
            // Kept in ViewState so that the grid is bound from the description only on the first
            // render. After that, rebinding happens only in the delete and hidden-field handlers.
            get { return this.ViewState.Get<Boolean>("Initialized"); }
            set { this.ViewState.Set<Boolean>("Initialized", value); }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {
                // Only the first port type is used, so the description must contain at least one.
                OperationsGrid.DataSource = ServiceDescription.PortTypes[0].Operations;
                OperationsGrid.DataBind();
                Initialized = true;
            }

            // Rewritten on every render, so the hidden field always holds the current description,
            // including after a delete.
            WriteServiceDescriptionToHidden();

            RestServiceConsumerOperationWizardOptions options = new RestServiceConsumerOperationWizardOptions(this.Page);
            // The add dialog opens with no operation name and the new flag set. Its result goes
            // into the hidden field.
            options.IsNew = true;
            options.ClientValueControl = ServiceDescriptionHidden.ClientID;
            options.CancelPostBack = false;

            this.RegisterControlOnClient(ServiceDescriptionHidden.ClientID, ServiceDescriptionHidden);
            this.AddNewOperationLinkButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
        }

        protected void OnOperationsGridRowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Operation operation = e.Row.DataItem as Operation;

                if (operation != null)
                {
                    // Each control ID must exist in the row template. The delete prompt passes the
                    // name through JavaScriptStringEncode so that quotes in it cannot end the
                    // script string.
                    Button editButton = e.Row.FindControl<Button>("EditOperationButton");
                    ImageButton deleteButton = e.Row.FindControl<ImageButton>("DeleteOperationButton");
                    TextBox operationNameTextBox = e.Row.FindControl<TextBox>("OperationNameTextBox");

                    // Register confirmation dialog
                    deleteButton.OnClientClick =
                        String.Format("return confirm('Are you sure you want to delete the operation {0}');",
                            HttpUtility.JavaScriptStringEncode(operation.Name));

                    operationNameTextBox.Text = operation.Name;

                    RestServiceConsumerOperationWizardOptions options = new RestServiceConsumerOperationWizardOptions(this);
                    options.IsNew = false;
                    options.OperationName = operation.Name;
                    options.CancelPostBack = false;

                    options.ClientValueControl = ServiceDescriptionHidden.ClientID;
                    // Unlike the add button, this uses ScriptManager.GetCurrent, which returns
                    // null when the page has no ScriptManager.
                    editButton.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(options);
                }
            }
        }

        protected void OnOperationsGridRowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            var sd = ServiceDescription;
            // The row index matches the collection index because the grid is bound directly to
            // this collection in order. The binding operations are assumed to use the same order.
            // Example: deleting row 2 of A, B, GetX removes the schema elements GetX and
            // GetXResponse and the messages GetXSoapIn and GetXSoapOut, then port type operation 2
            // and binding operation 2.
            var operation = sd.PortTypes[0].Operations[e.RowIndex];
            var opIndex = sd.PortTypes[0].Operations.IndexOf(operation);

            var schema = GetDefaultSchema();

            schema.Items.Remove(schema.Items.OfType<XmlSchemaElement>().FirstOrDefault(x => x.Name == operation.Name));
            schema.Items.Remove(schema.Items.OfType<XmlSchemaElement>().FirstOrDefault(x => x.Name == operation.Name + "Response"));
            // Messages are found with First, which throws InvalidOperationException when no
            // message has the expected name.
            sd.Messages.Remove(sd.Messages.OfType<Message>().First(m => m.Name == operation.Name + "SoapIn"));
            sd.Messages.Remove(sd.Messages.OfType<Message>().First(m => m.Name == operation.Name + "SoapOut"));
            sd.PortTypes[0].Operations.RemoveAt(opIndex);
            sd.Bindings[0].Operations.RemoveAt(opIndex);

            // Rebinding here shows the removal at once. The next render then writes the reduced
            // description to the hidden field.
            OperationsGrid.DataSource = ServiceDescription.PortTypes[0].Operations;
            OperationsGrid.DataBind();
        }

        protected void OnServiceDescriptionHiddenValueChanged(object sender, EventArgs e)
        {
            // Replaces the provider's description with the posted one and rebinds only if the
            // field was not empty.
            if (ReadServiceDescriptionFromHidden())
            {
                this.OperationsGrid.DataSource = this.ServiceDescription.PortTypes[0].Operations;
                this.OperationsGrid.DataBind();
            }
        }

        protected void OnAnyOperationsAddedValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // Passes only when the first port type has at least one operation.
            args.IsValid = ServiceDescription.PortTypes[0].Operations.Count > 0;
        }

        private void PrepareOperationEditButton(Button button, HiddenField hidden, Operation operation,
            int index)
        {
            var options = new RestServiceConsumerOperationWizardOptions(this);
            
            options.IsNew = false;
            options.OperationName = operation.Name;
            button.OnClientClick = ScriptManager.GetCurrent(this.Page).GetShowModalDialogReference(options);
        }

        private void WriteServiceDescriptionToHidden()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Serializes the whole description, then rewinds and copies the bytes so that they
                // can be encoded as Base64.
                this.ServiceDescription.Write(stream);
                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                ServiceDescriptionHidden.Value = Convert.ToBase64String(bytes);
            }
        }

        private bool ReadServiceDescriptionFromHidden()
        {
            bool result = false;

            // An empty field returns false and leaves the current description untouched.
            if (!string.IsNullOrEmpty(this.ServiceDescriptionHidden.Value))
            {
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(this.ServiceDescriptionHidden.Value)))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    // ServiceDescription.Read resolves to the static method of the type, even
                    // though a property has the same name.
                    this.ServiceDescription = ServiceDescription.Read(stream);
                }

                result = true;
            }

            return result;
        }

        private XmlSchema GetDefaultSchema()
        {
            // Returns the first schema in Types whose target namespace equals the fixed REST
            // namespace. First throws when no such schema exists.
            return
                ServiceDescription.Types.Schemas.OfType<XmlSchema>()
                    .First(
                        s => s.TargetNamespace == "http://schemas.sellezo.com/sequence/2014/07/servicemodel/rest/");
        }
    }

}
