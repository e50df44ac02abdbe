using System;
using System.ServiceModel.Description;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// The metadata read from a WCF service's address, or the error that stopped it.
	/// </summary>
	public sealed class ServiceDiscoveryResult
	{
		private readonly string discoveryUrl;
		private readonly MetadataSet metadata;
		private readonly ServiceDiscoveryOptions options;
		private readonly ServiceDiscoveryException error;

		internal ServiceDiscoveryResult(string discoveryUrl, MetadataSet metadata, ServiceDiscoveryOptions options)
		{
			this.discoveryUrl = discoveryUrl;
			this.metadata = metadata;
			this.options = options;
		}

		internal ServiceDiscoveryResult(string discoveryUrl, ServiceDiscoveryException error)
		{
			this.discoveryUrl = discoveryUrl;
			this.error = error;
		}

		public string DiscoveryUrl
		{
			get { return discoveryUrl; }
		}

		public MetadataSet Metadata
		{
			get { return metadata; }
		}

		public bool HasErrors
		{
			get { return error != null; }
		}

		public ServiceDiscoveryException Error
		{
			get { return error; }
		}

		/// <summary>
		/// A new consumer from the discovered metadata; it has no name yet.
		/// </summary>
		public ServiceConsumerDefinition CreateServiceConsumer()
		{
			if (HasErrors)
				throw error;
			var definition = new ServiceConsumerDefinition(discoveryUrl, ServiceConsumerDefinition.SerializeMetadata(metadata), options.CredentialType, options.CredentialName, false);
			definition.ConfigurationXml = options.ClientConfigurationXml;
			return definition;
		}

		/// <summary>
		/// Gives an existing consumer the discovered metadata; its id and name stay.
		/// </summary>
		public void UpdateServiceConsumer(ServiceConsumerDefinition definition)
		{
			if (definition == null)
				throw new ArgumentNullException("definition");
			if (HasErrors)
				throw error;
			definition.Update(discoveryUrl, ServiceConsumerDefinition.SerializeMetadata(metadata), options.CredentialType, options.CredentialName);
			definition.ConfigurationXml = options.ClientConfigurationXml;
		}
	}
}
