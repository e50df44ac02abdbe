/*
 * Ends the local session and redirects the browser to the provider's end-session endpoint taken
 * from configuration metadata.
 */
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
	class SignOutInitiationStage : IStage
	{
		protected HandlingContext handlingContext;
		protected ICookieManager cookieManager = new CookieManager();

		public void HandleStage( HandlingContext context )
		{
			// The endpoint is read first, and signing out and tracing must come before the
			// redirect, because Redirect with true ends the response and nothing after it runs.
			var redirectUrl = context.Configuration.Metadata.EndSessionEndpoint;

			//clear the session cookie
			ModuleServiceProvider.ServiceProvider.GetService<ISessionHandler>().SignOutSessionAuthenticationModule();

			TraceDeleteSessionCookie();

			//handle the redirect
			context.HttpContext.Response.Redirect( redirectUrl, true );
		}

		private void TraceDeleteSessionCookie()
		{
			if( DiagnosticUtility.Host.ShouldTraceInformation )
			{
				DiagnosticUtility.Host.TraceInformation( "Deleting session cookie.\n" );
			}
		}
	}
}
