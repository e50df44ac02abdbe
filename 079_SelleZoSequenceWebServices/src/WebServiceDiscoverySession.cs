/*
 * Runs web service discovery against a URL, or rebuilds discovery results from packed bytes, and
 * wraps the resulting DiscoveryClientProtocol in a WebServiceDiscoveryResult. For a URL, the
 * options set redirect, decompression, pre-authentication, timeout, credentials and proxy on a
 * fresh protocol. The service documents are then fetched and every reference resolved inside a
 * security context chosen by the credential type. The provider is consulted only to look up a
 * stored credential by name. Discovery errors are not checked here; the result's create and update
 * methods throw when its Errors collection is non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Web.Services.Discovery;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Defines web service discovery session.
    /// </summary>
    public sealed class WebServiceDiscoverySession
    {
        /// <summary>
        /// Used only to resolve a stored credential by name in DiscoverUrl; it is not checked for
        /// null when the session is built.
        /// </summary>
        private IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceDiscoverySession"/> class.
        /// </summary>
        /// <param name="provider">The service provider.</param>
        public WebServiceDiscoverySession(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Discoveries the URL with default options.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <returns>The web service discovery result.</returns>
        public WebServiceDiscoveryResult DiscoverUrl(string url)
        {
            return DiscoverUrl(url, new WebServiceDiscoveryOptions());
        }

        /// <summary>
        /// Discoveries the URL.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="options">The discovery options.</param>
        /// <returns>The web service discovery result.</returns>
        public WebServiceDiscoveryResult DiscoverUrl(string url, WebServiceDiscoveryOptions options)
        {
            WsGuard.ArgumentNotNull("url", url);

            var protocol = new DiscoveryClientProtocol();

            protocol.AllowAutoRedirect = options.AllowAutoRedirect;
            protocol.EnableDecompression = options.EnableDecompression;
            protocol.PreAuthenticate = options.PreAuthenticate;

            // A zero or negative timeout leaves the protocol's own default timeout in place.
            if (options.Timeout > 0)
	        {
                protocol.Timeout = options.Timeout;
	        }

            // The context returned by Impersonate is disposed when this block ends, after
            // ResolveAll or on an exception, so all network traffic of the discovery runs inside
            // it.
            using (Impersonate(options.CredentialType, options.CredentialName))
            {
                // Only the Store type with a non-empty name uses an explicit credential; Store
                // with an empty name falls through to the default credentials.
                if (options.CredentialType == CredentialType.Store &&
                    !string.IsNullOrEmpty(options.CredentialName))
                {
                    CredentialCache credentialCache = new CredentialCache();

                    NetworkCredential credential =
                        CredentialDefinition.GetCredential(provider, options.CredentialName).ToNetworkCredential();

                    Uri targeturi = new Uri(url);
                    Uri piecesuri = new Uri(targeturi.GetLeftPart(UriPartial.Authority));

                    // The same credential is added once for each registered authentication
                    // module's scheme, so whichever scheme the server challenges with finds an
                    // entry.
                    IEnumerator e = System.Net.AuthenticationManager.RegisteredModules;
                    while (e.MoveNext())
                    {
                        credentialCache.Add(
                            piecesuri,
                            ((IAuthenticationModule)e.Current).AuthenticationType,
                            credential);
                    }

                    protocol.Credentials = credentialCache;
                }
                else
                {
                    // Default credentials belong to whatever identity is in effect inside the
                    // Impersonate block.
                    protocol.UseDefaultCredentials = true;
                }

                IWebProxy proxy = null;

                if (!string.IsNullOrEmpty(options.ProxyAddress))
                {
                    proxy = new WebProxy(options.ProxyAddress);
                }

                // A proxy user name without a proxy address sets the credentials on the
                // WebRequest.DefaultWebProxy instance itself.
                if (!string.IsNullOrEmpty(options.ProxyUserName))
                {
                    if (proxy == null)
                    {
                        proxy = WebRequest.DefaultWebProxy;
                    }

                    proxy.Credentials = new NetworkCredential(options.ProxyUserName, options.ProxyPassword, options.ProxyDomain);
                }

                if (proxy != null)
                {
                    protocol.Proxy = proxy;
                }

                try
                {
                    // DiscoverAny fetches the document at the URL, whether a discovery document,
                    // WSDL or schema, and ResolveAll then downloads everything it references.
                    // Failures during resolution go into protocol.Errors, which the result checks
                    // later.
                    protocol.DiscoverAny(url);
                    protocol.ResolveAll();

                    // The credential type and name are stored with the result so that a consumer
                    // definition created from it keeps them.
                    return new WebServiceDiscoveryResult(url, protocol, options.CredentialType, options.CredentialName);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Discoveries the specified data with default options.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The web service discovery result.</returns>
        public WebServiceDiscoveryResult Discover(byte[] data)
        {
            return Discover(data, new WebServiceDiscoveryOptions());
        }

        /// <summary>
        /// Discoveries the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="options">The discovery options.</param>
        /// <returns>The web service result.</returns>
        public WebServiceDiscoveryResult Discover(byte[] data, WebServiceDiscoveryOptions options)
        {
            WsGuard.ArgumentNotNull("data", data);

            // Discovery is rebuilt from the packed bytes without any network access or
            // impersonation.
            DiscoveryClientProtocol protocol = DiscoveryClientProtocolPackage.Unpack(data);

            // The result has an empty discovery URL, and only the credential type and name of the
            // options are used; the proxy, timeout and HTTP settings do not apply here.
            return new WebServiceDiscoveryResult(string.Empty, protocol, options.CredentialType, options.CredentialName);
        }

        private IDisposable Impersonate(CredentialType credentialType, string credentialName)
        {
            try
            {
                // Application and Impersonated each return the matching SecurityManager context;
                // every other type, including Store, gets a no-op disposable, so the caller's
                // using block never sees null.
                switch (credentialType)
                {
                    case CredentialType.Application:

                        return SecurityManager.RevertToSelf();

                    case CredentialType.Impersonated:

                        return SecurityManager.RevertToOriginal();

                    default:

                        return new DummySecurityContext();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Has an empty Dispose, so disposing it changes no security context.
        /// </summary>
        private class DummySecurityContext : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
