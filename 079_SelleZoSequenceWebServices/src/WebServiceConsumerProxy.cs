/*
 * Dynamic proxy that sets credentials on the HttpWebClientProtocol instance before a call, chosen
 * by the consumer's credential type. Application and Impersonated turn on default credentials and
 * then also call the base Impersonate. Store with a name builds a credential cache and returns a
 * context with nothing to undo. Any other case, including Store with no name, goes straight to the
 * base.
 */
using System;
using System.Collections;
using System.Net;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
	internal class WebServiceConsumerProxy : DynamicProxy
	{
		#region Constructors

	public WebServiceConsumerProxy(Type proxyType, IDynamicProxyFactory factory, DynamicProxySettings settings)
		: base(proxyType, factory, settings)
		{
		}
	

		#endregion // Constructors

		#region DynamicProxy Members

	protected override IDisposable Impersonate(object instance)
	{
		// The cast throws if the instance is not an HttpWebClientProtocol.
		System.Web.Services.Protocols.HttpWebClientProtocol client = (System.Web.Services.Protocols.HttpWebClientProtocol)instance;
		
		CredentialType credentialType = this.CredentialType;
		if (credentialType == CredentialType.Application || credentialType == CredentialType.Impersonated)
		{
			client.UseDefaultCredentials = true;
		}
		else if (credentialType == CredentialType.Store)
		{
			string credentialName = this.CredentialName;
			if (!string.IsNullOrEmpty(credentialName))
			{
				NetworkCredential credential = CredentialDefinition.GetCredential(this.Factory.Provider.Runtime, credentialName).ToNetworkCredential();
				CredentialCache credentialCache = new CredentialCache();
				Uri serviceUri = new Uri(client.Url);
				Uri serviceRoot = new Uri(serviceUri.AbsoluteUri.Substring(0, serviceUri.AbsoluteUri.Length - serviceUri.AbsolutePath.Length));
				string authenticationType = this.AuthenticationType;
				bool isSpecific = !string.IsNullOrEmpty(authenticationType);
				// With no AuthenticationType set, the credential is added under the scheme of
				// every registered module. With one set, it is added only under the first module
				// whose scheme matches ignoring case, and under none if no module matches.
				IEnumerator modules = System.Net.AuthenticationManager.RegisteredModules;
				while (modules.MoveNext())
				{
					string currentAuthenticationType = ((IAuthenticationModule)modules.Current).AuthenticationType;
					if (!isSpecific || string.Compare(currentAuthenticationType, authenticationType, true) == 0)
					{
						credentialCache.Add(serviceRoot, currentAuthenticationType, credential);
						if (isSpecific) // A specific type needs only its own module.
						{
							break;
						}
					}
				}
				client.UseDefaultCredentials = false;
				client.Credentials = credentialCache;
				// The client owns credentials, so they need no release.
				return new DummySecurityContext();
			}

			// if custom credentials cannot resolve we should revert default processor.
		}
		return base.Impersonate(instance);
	}
	
	private class DummySecurityContext : IDisposable
	{
#region IDisposable
		
		void IDisposable.Dispose()
		{
		}
		
#endregion
	}


	#endregion // DynamicProxy Members
	}
}
