using System;
using System.Web;

namespace SelleZo.Sequence.Web
{
	/// <summary>
	/// Authentication HttpModule
	/// </summary>
	public sealed class AuthenticationModule : IHttpModule
	{
		/// <summary>
		///  Initializes a new instance of the <see cref="AuthenticationModule"/> class.
		/// </summary>
		public AuthenticationModule()
		{

		}

		#region IHttpModule Members

		/// <summary>
		/// Initializes a module and prepares it to handle requests.
		/// </summary>
		/// <param name="context">An <see cref="T:System.Web.HttpApplication"/> 
		/// that provides access to the methods, properties, and events common to 
		/// all application objects within an ASP.NET application</param>
		public void Init(HttpApplication context)
		{
			// ASP.NET may create several HttpApplication instances, and Init runs once for each,
			// so these handlers attach per instance.
			context.BeginRequest += OnContextBeginRequest;
			context.AuthorizeRequest += OnContextAuthorizeRequest;
			context.EndRequest += OnEndRequest;
		}

		private void OnContextBeginRequest(object sender, EventArgs e)
		{
			HttpApplication app = (HttpApplication)sender;
			// Items lives only for the current request, so each request gets its own context;
			// readers must use this same key string.
			HttpContext.Current.Items["AuthenticationContext"] = new AuthenticationContext(app.Context);
		}

		/// <summary>
		/// Occurs when the security module has established the identity of the user.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">A <see cref="T:System.EventArgs"/> 
		/// that contains the event data</param>
		private void OnContextAuthorizeRequest(object sender, EventArgs e)
		{
			try
			{
				AuthenticationContext ctx = new AuthenticationContext((sender as HttpApplication).Context);

				AuthenticationManager.OnAuthenticateRequest(ctx);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void OnEndRequest(object sender, EventArgs e)
		{
			try
			{
				// EndRequest also fires when an earlier stage ends the request early, so the
				// manager sees those requests too.
				AuthenticationContext ctx = new AuthenticationContext((sender as HttpApplication).Context);

				AuthenticationManager.OnEndRequest(ctx);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		void IHttpModule.Dispose()
		{

		}

		#endregion
	}
}
