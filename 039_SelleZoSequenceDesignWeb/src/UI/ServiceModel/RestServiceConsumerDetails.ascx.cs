using System;
using System.IO;
using System.Web.UI;
using System.Web.Services.Description;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	using Binding = System.Web.Services.Description.Binding;
	using Service = System.Web.Services.Description.Service;

	/// <summary>
	/// The REST service consumer's editor on its table pages: the properties editor and the
	/// operations list inside it read the consumer and its service description from here, and
	/// Save stores them. The Add and Update table pages host it, and the two controls named above
	/// use it as their IRestServiceConsumerDefinitionState.
	/// </summary>
	public class RestServiceConsumerDetails : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>, IRestServiceConsumerDefinitionState
	{
		/// <summary>
		/// The namespace of the consumer's own message schema (the operations' elements).
		/// </summary>
		internal const string RestTargetNamespace = "http://schemas.sellezo.com/sequence/2014/07/servicemodel/rest/";

		private const string NewConsumerName = "RestService";

		protected RestServiceConsumerPropertiesEditor PropertiesEditor;
		protected RestServiceConsumerOperationsList OperationsList;

		public override Guid SystemTableId
		{
			get { return ServiceConsumerSystemDefinitionObjectProvider.ServiceConsumerTableDataSourceGuid; }
		}

		/// <summary>
		/// The consumer edited; a new one is made on first read when none was given.
		/// </summary>
		public ServiceConsumerDefinition Definition
		{
			get
			{
				var definition = ViewState.Get<ServiceConsumerDefinition>("Definition");
				if (definition == null)
				{
					definition = ServiceConsumerDefinition.CreateRestServiceConsumer(string.Empty, CreateServiceDescription(NewConsumerName));
					definition.Name = NewConsumerName;
					ViewState.Set("Definition", definition);
					IsNew = true;
				}
				return definition;
			}
			set
			{
				ViewState.Set("Definition", value);
				ViewState.Set("ServiceDescription", null);
			}
		}

		public bool IsNew
		{
			get { return ViewState.Get<bool>("IsNew"); }
			set { ViewState.Set("IsNew", value); }
		}

		/// <summary>
		/// The consumer's WSDL as edited; kept in ViewState as its text.
		/// </summary>
		public ServiceDescription ServiceDescription
		{
			get
			{
				string serviceDescriptionText = ViewState.Get<string>("ServiceDescription");
				if (serviceDescriptionText == null)
				{
					var definition = Definition;
					var section = definition.GetMetadata().MetadataSections;
					ServiceDescription description = section.Count > 0 ? section[0].Metadata as ServiceDescription : null;
					if (description == null)
						description = CreateServiceDescription(definition.Name);
					ServiceDescription = description;
					return description;
				}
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

		public string TargetNamespace
		{
			get { return RestTargetNamespace; }
		}

		protected override ITextControl ControlToValidateForSpecialCharacters
		{
			get { return null; }
		}

		/// <summary>
		/// Stores the consumer with the properties entered and the edited service description.
		/// </summary>
		public void Save()
		{
			if (!Page.IsValid)
				return;

			var definition = Definition;
			var description = ServiceDescription;
			var editor = PropertiesEditor;
			string baseUrl = editor.BaseUrl;

			if (description.Services.Count > 0 && description.Services[0].Ports.Count > 0)
			{
				var port = description.Services[0].Ports[0];
				var address = (SoapAddressBinding)port.Extensions.Find(typeof(SoapAddressBinding));
				if (address == null)
				{
					address = new SoapAddressBinding();
					port.Extensions.Add(address);
				}
				address.Location = baseUrl;
			}

			var updated = ServiceConsumerDefinition.CreateRestServiceConsumer(baseUrl, description);
			definition.Update(baseUrl, updated.MetadataData,
				editor.UseCredential ? editor.CredentialType : CredentialType.None,
				editor.UseCredential ? editor.CredentialName : null);
			definition.Name = editor.Name;
			definition.ConfigurationXml = editor.ApplyCustomConfig ? editor.CustomConfiguration : null;
			definition.ConfigurationEnabled = editor.ApplyCustomConfig;

			if (IsNew)
			{
				AddSystemDefinitionObject(((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject());
				IsNew = false;
			}
			else
			{
				UpdateSystemDefinitionObject(((ISystemDefinitionObjectConverter)definition).ToSystemDefinitionObject());
			}
			Definition = definition;
		}

		/// <summary>
		/// Loads the consumer's properties into the editor on the first request.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (!ViewState.Get<bool>("Initialized"))
			{
				var definition = Definition;
				var editor = PropertiesEditor;
				editor.Name = definition.Name;
				editor.UseCredential = definition.CredentialType != CredentialType.None;
				editor.CredentialType = definition.CredentialType;
				editor.CredentialName = definition.CredentialName;
				if (!string.IsNullOrEmpty(definition.ConfigurationXml))
				{
					editor.ApplyCustomConfig = true;
					editor.CustomConfiguration = definition.ConfigurationXml;
				}
				ViewState.Set("Initialized", true);
			}
			base.OnPreRender(e);
		}

		/// <summary>
		/// The WSDL of a consumer with no operations yet: its port type, the webHttpBinding binding
		/// and the service with one port, named as the properties editor renames them, and the
		/// consumer's empty message schema.
		/// </summary>
		internal static ServiceDescription CreateServiceDescription(string name)
		{
			var description = new ServiceDescription { Name = name + "Type", TargetNamespace = RestTargetNamespace };
			description.Types.Schemas.Add(new XmlSchema { TargetNamespace = RestTargetNamespace, ElementFormDefault = XmlSchemaForm.Qualified });
			description.PortTypes.Add(new PortType { Name = name });
			description.Bindings.Add(new Binding { Name = name + "webHttpBinding", Type = new XmlQualifiedName(name, RestTargetNamespace) });
			var port = new Port { Name = name + "webHttpBinding", Binding = new XmlQualifiedName(name + "webHttpBinding", RestTargetNamespace) };
			port.Extensions.Add(new SoapAddressBinding { Location = string.Empty });
			var service = new Service { Name = name + "Type" };
			service.Ports.Add(port);
			description.Services.Add(service);
			return description;
		}
	}
}
