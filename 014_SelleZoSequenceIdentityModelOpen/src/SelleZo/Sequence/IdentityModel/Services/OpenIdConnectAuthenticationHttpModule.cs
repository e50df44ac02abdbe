/*
 * Hooks the OpenID Connect handling into the ASP.NET pipeline: each AuthenticateRequest builds a
 * handler from the current configuration and passes it the request's app-relative path. Logging
 * out through the application's authentication manager transfers the request to the sign-out
 * initiation path.
 */
using System;
using System.Web;

using SelleZo.Sequence.IdentityModel.OpenIdConnect.Configuration;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;

namespace SelleZo.Sequence.IdentityModel.Services
{
	public class OpenIdConnectAuthenticationHttpModule : IHttpModule
	{
		static OpenIdConnectAuthenticationHttpModule()
		{
			// The static constructor runs once per application domain, so this subscription is
			// made once even though ASP.NET creates several module instances.
			SelleZo.Sequence.Web.AuthenticationManager.LoggedOut += new EventHandler( OnAuthenticationManagerLoggedOut );
		}

		public void Init( HttpApplication httpApplication )
		{
			httpApplication.AuthenticateRequest += OnContextAuthenticateRequest;
		}

		private void HttpApplication_Disposed( object sender, EventArgs e )
		{
			OpenIdConnectHandlingEnvironment.Environment.Dispose();
		}

		public void Dispose()
		{
		}

		private void OnContextAuthenticateRequest( object sender, EventArgs e )
		{
			IOpenIdConnectAppConfiguration config = ConfigUtil.GetOpenIdConnectConfiguration();
			if( !config.Enabled ) { return; }

			var httpApplication = (HttpApplication)sender;
			var httpContext = new HttpContextWrapper( httpApplication.Context );

			// The path is app-relative, e.g. ~/oidcServices/SignOutInitiation.
			var requestPath = httpApplication.Request.AppRelativeCurrentExecutionFilePath;
			var authenticationHandler = new OpenIdConnectAuthenticationHandler( config );

			authenticationHandler.Authenticate( httpContext, requestPath );
		}

		private static void OnAuthenticationManagerLoggedOut( object sender, EventArgs e )
		{
			HttpContext.Current.Server.TransferRequest( "~/oidcServices/SignOutInitiation" );
		}
	}
}
