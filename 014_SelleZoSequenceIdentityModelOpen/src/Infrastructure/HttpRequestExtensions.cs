/*
 * Builds absolute URLs from app-relative paths against the current request, and does the same for
 * the ReturnUrl query parameter.
 */
using System;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	/// <summary>
	///     Extension methods over the http request
	/// </summary>
	static class HttpRequestExtensions
	{
		private const string ReturnUrlKey = "ReturnUrl";

		/// <summary>
		///     Converts a possibly relative url into a fully qualified absolute URL
		/// </summary>
		/// <param name="request">The request object who's URL will be used for calculating the final string</param>
		/// <param name="relativeUrl">The relative url who's URL will be used for calculating the final string</param>
		/// <returns>a full URL</returns>
		internal static string ResolveUrl( this HttpRequestBase request, string relativeUrl )
		{
			// A null, empty or whitespace path throws ArgumentNullException before any resolution
			// is tried.
			if( string.IsNullOrWhiteSpace( relativeUrl ) ) { throw new ArgumentNullException( "relativeUrl" ); }

			var resolvedUri = new Uri( request.Url, VirtualPathUtility.ToAbsolute( relativeUrl ) );
			return resolvedUri.ToString();
		}

		/// <summary>
		///     From the current request, looks at the url parameter collection to see is ReturnUrl was specified.
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		internal static string ResolveReturnUrl( this HttpRequestBase request )
		{
			// The query string value is passed through as it is, so a missing ReturnUrl surfaces
			// as the ArgumentNullException from ResolveUrl.
			return request.ResolveUrl( request.QueryString[HttpRequestExtensions.ReturnUrlKey] );
		}
	}
}
