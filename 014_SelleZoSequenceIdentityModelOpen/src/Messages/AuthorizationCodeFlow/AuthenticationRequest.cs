/*
 * Holds the authorization request fields, each tagged with OutputAlias carrying its protocol
 * parameter name, such as redirect_uri for RedirectUri.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class AuthenticationRequest
	{
		[OutputAlias( "state" )]
		public string State { get; set; }

		[OutputAlias( "nonce" )]
		public string Nonce { get; set; }

		[OutputAlias( "redirect_uri" )]
		public string RedirectUri { get; set; }

		[OutputAlias( "client_id" )]
		public string ClientId { get; set; }

		[OutputAlias( "response_type" )]
		public string ResponseType { get; set; }

		[OutputAlias( "scope" )]
		public string Scope { get; set; }
	}
}
