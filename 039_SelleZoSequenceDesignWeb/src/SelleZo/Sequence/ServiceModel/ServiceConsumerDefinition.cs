using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel.Description;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// A WCF or REST service consumer stored in the consumers' system table: the metadata its proxy
	/// is generated from (a WCF metadata set, or the WSDL a REST consumer is described by), the
	/// credentials it calls with and its client configuration.
	/// </summary>
	[Serializable]
	public sealed class ServiceConsumerDefinition : ICloneable, ISystemDefinitionObjectConverter
	{
		#region Fields

		private Guid id;
		private string name;
		private string discoveryUrl;
		private byte[] metadataData;
		private CredentialType credentialType;
		private string credentialName;
		private string configurationXml;
		private bool configurationEnabled;
		private bool useConfigurationFile;
		private bool isRest;
		private string hashString;

		#endregion // Fields

		#region Constructors

		internal ServiceConsumerDefinition(string discoveryUrl, byte[] metadataData, CredentialType credentialType, string credentialName, bool isRest)
			: this(Guid.NewGuid(), null, discoveryUrl, metadataData, credentialType, credentialName, null, false, false, isRest)
		{
		}

		internal ServiceConsumerDefinition(Guid id, string name, string discoveryUrl, byte[] metadataData, CredentialType credentialType, string credentialName,
			string configurationXml, bool configurationEnabled, bool useConfigurationFile, bool isRest)
		{
			this.id = id;
			this.name = name;
			this.discoveryUrl = discoveryUrl;
			this.metadataData = metadataData;
			this.credentialType = credentialType;
			this.credentialName = credentialName;
			this.configurationXml = configurationXml;
			this.configurationEnabled = configurationEnabled;
			this.useConfigurationFile = useConfigurationFile;
			this.isRest = isRest;
		}

		#endregion // Constructors

		#region Properties

		public Guid Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string DiscoveryUrl
		{
			get { return discoveryUrl; }
		}

		/// <summary>
		/// The metadata set, serialized as XML.
		/// </summary>
		public byte[] MetadataData
		{
			get { return metadataData; }
		}

		public CredentialType CredentialType
		{
			get { return credentialType; }
			set { credentialType = value; }
		}

		/// <summary>
		/// Setting a non-empty name makes the credential type Store, as for the web service
		/// consumers.
		/// </summary>
		public string CredentialName
		{
			get { return credentialName; }
			set
			{
				credentialName = value;
				if (!string.IsNullOrEmpty(value))
					credentialType = CredentialType.Store;
			}
		}

		/// <summary>
		/// The client configuration (a system.serviceModel section) the proxy is built with; null
		/// when the generated configuration is used.
		/// </summary>
		public string ConfigurationXml
		{
			get { return configurationXml; }
			set
			{
				configurationXml = value;
				hashString = null;
			}
		}

		public bool ConfigurationEnabled
		{
			get { return configurationEnabled; }
			set
			{
				configurationEnabled = value;
				hashString = null;
			}
		}

		/// <summary>
		/// Whether the runtime reads the endpoints from the application's configuration file
		/// instead of the stored configuration.
		/// </summary>
		public bool UseConfigurationFile
		{
			get { return useConfigurationFile; }
			set
			{
				useConfigurationFile = value;
				hashString = null;
			}
		}

		public bool IsRest
		{
			get { return isRest; }
		}

		/// <summary>
		/// MD5 of the url, the configuration settings and the metadata; a designer compares it with
		/// the one an activity was built against to see that the consumer has changed.
		/// </summary>
		public string HashString
		{
			get
			{
				if (hashString == null)
				{
					byte[] text = Encoding.Unicode.GetBytes(discoveryUrl + configurationXml + configurationEnabled + useConfigurationFile);
					byte[] buffer = new byte[text.Length + (metadataData != null ? metadataData.Length : 0)];
					Buffer.BlockCopy(text, 0, buffer, 0, text.Length);
					if (metadataData != null)
						Buffer.BlockCopy(metadataData, 0, buffer, text.Length, metadataData.Length);
					using (MD5 md5 = MD5.Create())
					{
						hashString = Convert.ToBase64String(md5.ComputeHash(buffer));
					}
				}
				return hashString;
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Reads the stored metadata set back.
		/// </summary>
		public MetadataSet GetMetadata()
		{
			if (metadataData == null || metadataData.Length == 0)
				return new MetadataSet();
			using (var reader = XmlReader.Create(new MemoryStream(metadataData)))
			{
				return MetadataSet.ReadFrom(reader);
			}
		}

		internal void Update(string discoveryUrl, byte[] metadataData, CredentialType credentialType, string credentialName)
		{
			this.discoveryUrl = discoveryUrl;
			this.metadataData = metadataData;
			this.credentialType = credentialType;
			this.credentialName = credentialName;
			this.hashString = null;
		}

		internal static byte[] SerializeMetadata(MetadataSet metadata)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
				{
					metadata.WriteTo(writer);
				}
				return stream.ToArray();
			}
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		#endregion // Methods

		#region ISystemDefinitionObjectConverter Members

		ISystemDefinitionObject ISystemDefinitionObjectConverter.ToSystemDefinitionObject()
		{
			return ServiceConsumerSystemDefinitionObjectProvider.ToSystemDefinitionObject(this);
		}

		#endregion

		#region Static Methods

		public static ServiceConsumerDefinition GetServiceConsumer(IServiceProvider provider, string name)
		{
			return ServiceConsumerSystemDefinitionObjectProvider.GetServiceConsumer(provider, false, name);
		}

		public static ServiceConsumerDefinition GetServiceConsumer(IServiceProvider provider, Guid id)
		{
			return ServiceConsumerSystemDefinitionObjectProvider.GetServiceConsumer(provider, false, id);
		}

		public static IEnumerable<ServiceConsumerDefinition> GetServiceConsumers(IServiceProvider provider)
		{
			return ServiceConsumerSystemDefinitionObjectProvider.GetServiceConsumers(provider, false);
		}

		public static ServiceConsumerDefinition GetRestServiceConsumer(IServiceProvider provider, string name)
		{
			return ServiceConsumerSystemDefinitionObjectProvider.GetServiceConsumer(provider, true, name);
		}

		public static ServiceConsumerDefinition GetRestServiceConsumer(IServiceProvider provider, Guid id)
		{
			return ServiceConsumerSystemDefinitionObjectProvider.GetServiceConsumer(provider, true, id);
		}

		public static IEnumerable<ServiceConsumerDefinition> GetRestServiceConsumers(IServiceProvider provider)
		{
			return ServiceConsumerSystemDefinitionObjectProvider.GetServiceConsumers(provider, true);
		}

		/// <summary>
		/// A REST consumer described by the WSDL the designer builds for it; its base url is the
		/// service's address.
		/// </summary>
		public static ServiceConsumerDefinition CreateRestServiceConsumer(string baseUrl, System.Web.Services.Description.ServiceDescription description)
		{
			var metadata = new MetadataSet();
			metadata.MetadataSections.Add(MetadataSection.CreateFromServiceDescription(description));
			return new ServiceConsumerDefinition(baseUrl, SerializeMetadata(metadata), CredentialType.None, null, true);
		}

		#endregion // Static Methods
	}
}
