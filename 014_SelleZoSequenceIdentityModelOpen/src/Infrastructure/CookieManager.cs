/*
 * Puts the request and response cookie collections behind ICookieManager so handlers read, write
 * and expire cookies through one HandlingContext. Each read method first walks the context chain
 * down to Request.Cookies. Each write builds an HttpCookie, copies the CookieOptions onto it
 * through ApplyOptions and adds it to Response.Cookies. DeleteCookie reuses that write path with
 * an expiry in the past.
 */
using System;
using System.Collections.Generic;

using SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	using System.Web;

	/// <summary>
	///     The cookie manager class wraps certain operations around cookie handling.
	///     It exists to help with testability and it also allows cookie related changes to be made in a central location.
	/// </summary>
	public class CookieManager : ICookieManager
	{
		/// <summary>
		///     Returns true if the request cookie identified by the specified key exists
		/// </summary>
		/// <param name="context">the contextual object for the handling operation</param>
		/// <param name="key">the key of the cookie (its name) to search for</param>
		/// <exception cref="System.ArgumentNullException">thrown if <paramref name="context" is null/></exception>
		/// <returns>true if the cookie exists or false if it doesnt exist</returns>
		public bool HasRequestCookie( HandlingContext context, string key )
		{
			// Each level of the chain is checked separately so the exception names the exact
			// missing piece instead of a later NullReferenceException.
			if( context == null ) { throw new ArgumentNullException( "context" ); }
			if( context.HttpContext == null ) { throw new ArgumentNullException( "context.HttpContext" ); }
			if( context.HttpContext.Request == null ) { throw new ArgumentNullException( "context.HttpContext.Request" ); }
			if( context.HttpContext.Request.Cookies == null ) { throw new ArgumentNullException( "context.HttpContext.Request.Cookies" ); }

			// The request collection yields null when the browser sent no cookie of that name,
			// which is what makes this a presence test.
			return context.HttpContext.Request.Cookies[key] != null;
		}

		/// <summary>
		///     Gets a cookie given a cookieName
		/// </summary>
		/// <param name="context">the contextual object for the handling operation</param>
		/// <param name="key">the key of the cookie (its name) to search for</param>
		/// <exception cref="System.ArgumentNullException">thrown if <paramref name="context" is null/></exception>
		/// <returns>The cookie object that matched the cookie key</returns>
		public string GetRequestCookie( HandlingContext context, string key )
		{
			if( context == null ) { throw new ArgumentNullException( "context" ); }
			if( context.HttpContext == null ) { throw new ArgumentNullException( "context.HttpContext" ); }
			if( context.HttpContext.Request == null ) { throw new ArgumentNullException( "context.HttpContext.Request" ); }
			if( context.HttpContext.Request.Cookies == null ) { throw new ArgumentNullException( "context.HttpContext.Request.Cookies" ); }

			var cookie = context.HttpContext.Request.Cookies[key];
			// A missing cookie gives null rather than an empty string; for a cookie written with
			// subkeys, Value holds them joined, e.g. a=1&b=2.
			return cookie != null ? cookie.Value : null;
		}

		public HttpCookieCollection GetRequestCookies( HandlingContext context )
		{
			if( context == null ) { throw new ArgumentNullException( "context" ); }
			if( context.HttpContext == null ) { throw new ArgumentNullException( "context.HttpContext" ); }
			if( context.HttpContext.Request == null ) { throw new ArgumentNullException( "context.HttpContext.Request" ); }
			if( context.HttpContext.Request.Cookies == null ) { throw new ArgumentNullException( "context.HttpContext.Request.Cookies" ); }

			return context.HttpContext.Request.Cookies;
		}

		/// <summary>
		///     appends a single cookie in the response object, given the key, the value and the options.
		/// </summary>
		/// <param name="context">the contextual object for the handling operation</param>
		/// <param name="key">the cookie key (the name of the cookie)</param>
		/// <param name="value">the value of the cookie</param>
		/// <param name="options">various meta information about the cookie usage</param>
		public void AppendResponseCookie( HandlingContext context, string key, string value, CookieOptions options )
		{
			if( context == null ) { throw new ArgumentNullException( "context" ); }
			if( options == null ) { throw new ArgumentNullException( "options" ); }

			// Only context and options are checked here; key and value go straight into the new
			// cookie.
			var cookie = new HttpCookie( key, value );
			this.ApplyOptions( cookie, options );
			context.HttpContext.Response.Cookies.Add( cookie );
		}

		public void AppendResponseCookie( HandlingContext context, string key, Dictionary<string, string> values, CookieOptions options )
		{
			if( context == null ) { throw new ArgumentNullException( "context" ); }
			if( options == null ) { throw new ArgumentNullException( "options" ); }

			var cookie = new HttpCookie( key );
			// Each dictionary pair becomes a subkey, so {a:1, b:2} is sent as the single value
			// a=1&b=2; a null dictionary fails in this loop.
			foreach( var pair in values ) { cookie[pair.Key] = pair.Value; }
			this.ApplyOptions( cookie, options );
			context.HttpContext.Response.Cookies.Add( cookie );
		}

		private void ApplyOptions( HttpCookie cookie, CookieOptions options )
		{
			// Without an Expires value the cookie keeps its default and is sent as a session
			// cookie that the browser drops when it closes.
			if( options.Expires.HasValue ) { cookie.Expires = options.Expires.Value; }
			cookie.Secure = options.Secure;
			cookie.HttpOnly = options.HttpOnly;
			cookie.Path = options.Path;
			// A null Domain leaves the cookie tied to the host that set it; Path defaults to /
			// through CookieOptions.
			cookie.Domain = options.Domain;
		}

		public void DeleteCookie( HandlingContext context, string key, CookieOptions options )
		{
			if( context == null ) { throw new ArgumentNullException( "context" ); }
			if( options == null ) { throw new ArgumentNullException( "options" ); }

			// An expiry two days in the past makes the browser discard the cookie; this writes
			// onto the caller's options object, which keeps that expiry afterwards.
			options.Expires = DateTime.UtcNow.AddDays( -2 );
			// The browser only replaces its stored cookie when key, Path and Domain match it, so
			// options must carry the values used when it was written.
			this.AppendResponseCookie( context, key, "markedForDeletion", options );
		}
	}
}
