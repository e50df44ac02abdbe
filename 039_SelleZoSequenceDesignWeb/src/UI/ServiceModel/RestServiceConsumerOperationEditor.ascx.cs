/*
 * Keeps a service description as serialized text in view state and edits one of its operations in
 * place. On the first render, OnPreRender copies the named operation's URI template and HTTP
 * method into the form fields. Save later reads those fields back. It creates or locates the port
 * type operation, the binding operation, the two messages and the two schema elements, and renames
 * all of them together. Callers set ServiceDescription, OperationName and IsNew before the first
 * render, and read ServiceDescription back after Save.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Services.Description;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	using Binding = System.Web.Services.Description.Binding;

	/// <summary>
	/// Adds or edits one operation of a REST consumer's service description: its port type
	/// operation, its binding operation (the URI template as the HTTP location, the HTTP method as
	/// its documentation), its request and response messages (name + "SoapIn"/"SoapOut") and
	/// their elements in the consumer's schema (name and name + "Response"), as the operations
	/// list deletes them. The operation wizard hosts it.
	/// </summary>
	public class RestServiceConsumerOperationEditor : SequenceUserControl
	{
		protected TextBox NameTextBox;
		protected DropDownList MethodDropDownList;
		protected TextBox UriTemplateTextBox;

		public ServiceDescription ServiceDescription
		{
			get
			{
				// Each get parses the stored text anew, so changes to a returned description are
				// lost unless it is assigned back through the setter, as Save does at its end.
				string serviceDescriptionText = ViewState.Get<string>("ServiceDescription");
				if (serviceDescriptionText == null)
					return null;
				using (var reader = new StringReader(serviceDescriptionText))
				{
					return ServiceDescription.Read(reader);
				}
			}
			set
			{
				using (var writer = new StringWriter())
				{
					value.Write(writer);
					ViewState.Set("ServiceDescription", writer.ToString());
				}
			}
		}

		public string OperationName
		{
			get { return ViewState.Get<string>("OperationName"); }
			set { ViewState.Set("OperationName", value); }
		}

		public bool IsNew
		{
			get { return ViewState.Get<bool>("IsNew"); }
			set { ViewState.Set("IsNew", value); }
		}

		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set("Initialized", value); }
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Fills the fields only once, so on later postbacks they keep what the user typed
			// instead of being reset from the description.
			if (!Initialized)
			{
				if (!IsNew)
				{
					var description = ServiceDescription;
					var bindingOperation = FindBindingOperation(description, OperationName);
					NameTextBox.Text = OperationName;
					if (bindingOperation != null)
					{
						// The URI template is the Location of the HttpOperationBinding extension,
						// and the HTTP method is kept in the binding operation's Documentation;
						// Save writes them to the same places.
						var location = (HttpOperationBinding)bindingOperation.Extensions.Find(typeof(HttpOperationBinding));
						if (location != null)
							UriTemplateTextBox.Text = location.Location;
						MethodDropDownList.TrySetSelectedValue(bindingOperation.Documentation);
					}
				}
				Initialized = true;
			}
			base.OnPreRender(e);
		}

		/// <summary>
		/// Writes the operation into the service description; a new one gets its messages and
		/// elements, an existing one is renamed with them.
		/// </summary>
		public void Save()
		{
			var description = ServiceDescription;
			string name = NameTextBox.Text;
			string ns = RestServiceConsumerDetails.RestTargetNamespace;
			// First throws when no schema has the REST target namespace, so the description must
			// already carry that schema.
			XmlSchema schema = description.Types.Schemas.OfType<XmlSchema>().First(s => s.TargetNamespace == ns);

			Operation operation;
			OperationBinding bindingOperation;
			// A new operation starts as empty shells: unnamed messages and elements are appended
			// here and found below by their null names, just as existing ones are found by their
			// old names.
			if (IsNew)
			{
				operation = new Operation();
				operation.Messages.Add(new OperationInput());
				operation.Messages.Add(new OperationOutput());
				description.PortTypes[0].Operations.Add(operation);
				bindingOperation = new OperationBinding { Input = new InputBinding(), Output = new OutputBinding() };
				description.Bindings[0].Operations.Add(bindingOperation);
				description.Messages.Add(new Message());
				description.Messages.Add(new Message());
				schema.Items.Add(new XmlSchemaElement());
				schema.Items.Add(new XmlSchemaElement());
			}
			else
			{
				operation = description.PortTypes[0].Operations.Cast<Operation>().First(o => o.Name == OperationName);
				bindingOperation = FindBindingOperation(description, OperationName);
			}

			string oldName = IsNew ? null : OperationName;
			// With oldName null the predicate matches a message whose Name is null, such as the
			// one just added; for an existing operation GetOrder it matches GetOrderSoapIn.
			Message input = description.Messages.Cast<Message>().First(m => m.Name == (oldName != null ? oldName + "SoapIn" : null));
			// The m != input test keeps the output from resolving to the same message when both
			// searches look for null names; the response element search uses the same guard.
			Message output = description.Messages.Cast<Message>().First(m => m.Name == (oldName != null ? oldName + "SoapOut" : null) && m != input);
			XmlSchemaElement request = schema.Items.OfType<XmlSchemaElement>().First(x => x.Name == oldName);
			XmlSchemaElement response = schema.Items.OfType<XmlSchemaElement>().First(x => x.Name == (oldName != null ? oldName + "Response" : null) && x != request);

			// Example: renaming GetOrder to FindOrder yields messages FindOrderSoapIn and
			// FindOrderSoapOut, each with one part named parameters that points at element
			// FindOrder or FindOrderResponse in the REST namespace.
			operation.Name = name;
			bindingOperation.Name = name;
			bindingOperation.Documentation = MethodDropDownList.SelectedValue;
			var location = (HttpOperationBinding)bindingOperation.Extensions.Find(typeof(HttpOperationBinding));
			if (location == null)
			{
				location = new HttpOperationBinding();
				bindingOperation.Extensions.Add(location);
			}
			location.Location = UriTemplateTextBox.Text;

			SetMessage(input, name + "SoapIn", new XmlQualifiedName(name, ns));
			SetMessage(output, name + "SoapOut", new XmlQualifiedName(name + "Response", ns));
			// The operation refers to its messages by name in the description's own target
			// namespace, so these references are rebuilt on every rename.
			operation.Messages.Input.Message = new XmlQualifiedName(input.Name, description.TargetNamespace);
			operation.Messages.Output.Message = new XmlQualifiedName(output.Name, description.TargetNamespace);

			request.Name = name;
			response.Name = name + "Response";
			// An element gets an empty sequence type only when it has neither an inline nor a
			// named type, so types already defined are kept.
			if (request.SchemaType == null && request.SchemaTypeName.IsEmpty)
				request.SchemaType = new XmlSchemaComplexType { Particle = new XmlSchemaSequence() };
			if (response.SchemaType == null && response.SchemaTypeName.IsEmpty)
				response.SchemaType = new XmlSchemaComplexType { Particle = new XmlSchemaSequence() };

			// OperationName and IsNew switch after the write-back, so a second Save renames this
			// operation instead of adding another.
			ServiceDescription = description;
			OperationName = name;
			IsNew = false;
		}

		private static void SetMessage(Message message, string name, XmlQualifiedName element)
		{
			message.Name = name;
			// Clearing first replaces any earlier parts, leaving exactly one.
			message.Parts.Clear();
			message.Parts.Add(new MessagePart { Name = "parameters", Element = element });
		}

		private static OperationBinding FindBindingOperation(ServiceDescription description, string name)
		{
			// Only the first binding is searched; with no bindings or no operation of that name
			// the result is null, which OnPreRender tolerates.
			Binding binding = description.Bindings.Count > 0 ? description.Bindings[0] : null;
			return binding != null ? binding.Operations.Cast<OperationBinding>().FirstOrDefault(o => o.Name == name) : null;
		}
	}
}
