using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ServiceModel.Description;
using System.Xml;
using System.Xml.Schema;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ServiceModel
{
	/// <summary>
	/// Reads a WCF service's metadata (its WSDL and schemas over HTTP GET, or through a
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
					return new ServiceDiscoveryResult(url, GetMetadataByHttpGet(uri, credential), options);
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

		/// <summary>
		/// Reads the WSDL at the address (or at its "?wsdl" when the address gives no WSDL, as a
		/// service's base address does) and every document it imports or includes.
		/// </summary>
		private static MetadataSet GetMetadataByHttpGet(Uri uri, NetworkCredential credential)
		{
			var metadata = new MetadataSet();
			var read = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			using (var client = new WebClient())
			{
				if (credential != null)
					client.Credentials = credential;
				else
					client.UseDefaultCredentials = true;

				if (!ReadDocument(client, uri, metadata, read) && string.IsNullOrEmpty(uri.Query))
				{
					ReadDocument(client, new Uri(uri.GetLeftPart(UriPartial.Path) + "?wsdl"), metadata, read);
				}
			}
			if (metadata.MetadataSections.Count == 0)
				throw new ServiceDiscoveryException(string.Format("No WSDL document was found at {0}.", uri));
			return metadata;
		}

		/// <summary>
		/// Adds a WSDL or schema document and those it refers to; false when the document is
		/// neither.
		/// </summary>
		private static bool ReadDocument(WebClient client, Uri uri, MetadataSet metadata, HashSet<string> read)
		{
			if (!read.Add(uri.AbsoluteUri))
				return true;

			string text = client.DownloadString(uri);
			string rootName;
			try
			{
				using (var reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
				{
					reader.MoveToContent();
					rootName = reader.LocalName;
				}
			}
			catch (XmlException)
			{
				return false;
			}

			if (rootName == "definitions")
			{
				System.Web.Services.Description.ServiceDescription description;
				using (var reader = new StringReader(text))
				{
					description = System.Web.Services.Description.ServiceDescription.Read(reader);
				}
				metadata.MetadataSections.Add(MetadataSection.CreateFromServiceDescription(description));
				foreach (System.Web.Services.Description.Import import in description.Imports)
				{
					if (!string.IsNullOrEmpty(import.Location))
						ReadDocument(client, new Uri(uri, import.Location), metadata, read);
				}
				foreach (XmlSchema schema in description.Types.Schemas)
				{
					ReadIncludes(client, uri, schema, metadata, read);
				}
				return true;
			}

			if (rootName == "schema")
			{
				XmlSchema schema;
				using (var reader = new StringReader(text))
				{
					schema = XmlSchema.Read(reader, null);
				}
				metadata.MetadataSections.Add(MetadataSection.CreateFromSchema(schema));
				ReadIncludes(client, uri, schema, metadata, read);
				return true;
			}

			return false;
		}

		private static void ReadIncludes(WebClient client, Uri uri, XmlSchema schema, MetadataSet metadata, HashSet<string> read)
		{
			foreach (XmlSchemaObject include in schema.Includes)
			{
				var external = include as XmlSchemaExternal;
				if (external != null && !string.IsNullOrEmpty(external.SchemaLocation))
				{
					ReadDocument(client, new Uri(uri, external.SchemaLocation), metadata, read);
					// An imported schema is now in the metadata itself, found by its namespace, so
					// the stored metadata does not depend on the service's address.
					if (external is XmlSchemaImport)
						external.SchemaLocation = null;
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
