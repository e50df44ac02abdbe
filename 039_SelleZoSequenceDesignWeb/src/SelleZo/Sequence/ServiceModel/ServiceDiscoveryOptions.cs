using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// How a WCF service's metadata is fetched: the credentials and the client configuration
	/// given in the consumer's dialog.
	/// </summary>
	public sealed class ServiceDiscoveryOptions
	{
		public CredentialType CredentialType { get; set; }

		public string CredentialName { get; set; }

		/// <summary>
		/// The custom client configuration the consumer is given; it is kept with the consumer.
		/// </summary>
		public string ClientConfigurationXml { get; set; }
	}
}
