/*
 * Acts as a service locator for the module. The constructor registers one shared instance per
 * service type in a ServiceContainer, and code across the module fetches them through the static
 * ServiceProvider. Every caller of that static instance therefore shares the same cookie manager,
 * HttpClient, validators and Guid. A backing provider passed in answers any type not registered
 * here.
 */
using System;
using System.ComponentModel.Design;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;

using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;

using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling.Commands;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages;
using SelleZo.Sequence.IdentityModel.Tokens.SigningKeys;


namespace SelleZo.Sequence.IdentityModel.OpenIdConnect
{
	//experimental service provider, meant to provide dependency injection features. It is temporary until 
	//some real dependency injection framework is established, or sufficient MEF functionality is available in FW4.5
	internal class ModuleServiceProvider : IServiceProvider
	{
		/// <summary>
		/// Built when the type is first used; assigning another provider here changes what every
		/// later static lookup returns.
		/// </summary>
		internal static IServiceProvider ServiceProvider { get; set; } = new ModuleServiceProvider();

		private ServiceContainer serviceContainer;
		public ModuleServiceProvider() : this( null ) { }
		public ModuleServiceProvider( IServiceProvider serviceProvider )
		{
			//create a service contianer with or without a backing service provider
			if( serviceProvider != null ) { serviceContainer = new ServiceContainer( serviceProvider ); }
			else { serviceContainer = new ServiceContainer(); }

			//URL resolution
			this.Add<IUrlResolver>( new UrlResolver() );

			//cookie management
			this.Add<ICookieManager>( new CookieManager() );

			//nonce cookie handling
			this.Add<INonceCookieHandler>( new NonceCookieHandler() );

			//session handling
			this.Add<ISessionHandler>( new SessionHandler() );

			//stage engine
			this.Add<IStageFactory>( new StageFactory() );

			//data serialization
			this.Add<ISerializer>( new JsonSerializer() );

			//payload encoding
			this.Add<IEncoder>( new Base64Encoder() );

			//identity token validation
			this.Add<Microsoft.IdentityModel.Tokens.ISecurityTokenValidator>( new JwtSecurityTokenHandler() );

			//access token validation
			this.Add<IJwtAccessTokenHandler>( new JwtAccessTokenHandler() );

			this.Add<IFetchTokenCommand>( new FetchTokenCommand() );

			this.Add<HttpClient>( new HttpClient() );

			this.Add<OpenIdConnectProtocolValidator>( new OpenIdConnectProtocolValidator() );

			//diagnostics
			this.Add<WorkflowRuntimeTrace>( DiagnosticUtility.Runtime );
			// A single Guid is generated per provider, so all lookups through one instance get the
			// same value.
			this.Add<Guid>( Guid.NewGuid() );

			this.Add<ISigningKeyResolverCollection>( SigningKeyResolverCollection.Instance );
		}

		public void Add<T>( T instance )
		{
			// Registered under typeof(T), not the instance's runtime type, so Add<ICookieManager>
			// is found by GetService<ICookieManager> but not by GetService<CookieManager>; adding
			// the same T twice throws ArgumentException.
			serviceContainer.AddService( typeof( T ), instance );
		}

		public object GetService( System.Type serviceType )
		{
			return serviceContainer.GetService( serviceType );
		}

		public T GetService<T>()
		{
			// An unregistered reference type gives null, while an unregistered value type throws
			// on the unboxing cast.
			return (T)this.serviceContainer.GetService( typeof( T ) );
		}
	}
}
