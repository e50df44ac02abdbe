using System;
using System.Net;
using System.ServiceModel.Description;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Reads a WCF service's metadata (its WSDL and schemas, over HTTP GET, or through a
	/// metadata exchange endpoint when that fails), with the credentials the options name.
	/// Modelled on the web service consumers' discovery session.
	/// </summary>
	public sealed class ServiceDiscoverySession
	{
		private readonly IServiceProvider provider;

		public ServiceDiscoverySession(IServiceProvider provider)
		{
			this.provider = provider;
		}

		public ServiceDiscoveryResult DiscoverUrl(string url)
		{
			return DiscoverUrl(url, new ServiceDiscoveryOptions());
		}

		/// <summary>
		/// A failed read comes back as a result with an error; an invalid url throws.
		/// </summary>
		public ServiceDiscoveryResult DiscoverUrl(string url, ServiceDiscoveryOptions options)
		{
			Guard.ArgumentNotNullOrEmpty("url", url);
			Guard.ArgumentNotNull("options", options);

			Uri uri = new Uri(url);

			using (Impersonate(options.CredentialType))
			{
				NetworkCredential credential = null;
				if (options.CredentialType == CredentialType.Store && !string.IsNullOrEmpty(options.CredentialName))
				{
					credential = CredentialDefinition.GetCredential(provider, options.CredentialName).ToNetworkCredential();
				}

				Exception httpGetError;
				try
				{
					return new ServiceDiscoveryResult(url, CreateClient(uri, MetadataExchangeClientMode.HttpGet, credential).GetMetadata(uri, MetadataExchangeClientMode.HttpGet), options);
				}
				catch (Exception ex)
				{
					httpGetError = ex;
				}

				try
				{
					return new ServiceDiscoveryResult(url, CreateClient(uri, MetadataExchangeClientMode.MetadataExchange, credential).GetMetadata(uri, MetadataExchangeClientMode.MetadataExchange), options);
				}
				catch (Exception)
				{
					return new ServiceDiscoveryResult(url, new ServiceDiscoveryException(string.Format("The metadata of the service at {0} could not be read: {1}", url, httpGetError.Message), httpGetError));
				}
			}
		}

		private static MetadataExchangeClient CreateClient(Uri uri, MetadataExchangeClientMode mode, NetworkCredential credential)
		{
			MetadataExchangeClient client = new MetadataExchangeClient(uri, mode);
			client.ResolveMetadataReferences = true;
			if (credential != null)
			{
				client.HttpCredentials = credential;
			}
			else
			{
				client.HttpCredentials = CredentialCache.DefaultCredentials;
			}
			return client;
		}

		/// <summary>
		/// Application reverts to the process identity and Impersonated to the original one, as
		/// the web service consumers' discovery does.
		/// </summary>
		private static IDisposable Impersonate(CredentialType credentialType)
		{
			switch (credentialType)
			{
				case CredentialType.Application:
					return SecurityManager.RevertToSelf();
				case CredentialType.Impersonated:
					return SecurityManager.RevertToOriginal();
				default:
					return new EmptyScope();
			}
		}

		private sealed class EmptyScope : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
}
