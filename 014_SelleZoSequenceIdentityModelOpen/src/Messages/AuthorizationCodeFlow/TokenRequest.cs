/*
 * Holds the fields of the token request that trades an authorization code, each tagged with its
 * protocol parameter name, such as grant_type.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

using SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class TokenRequest
	{
		[OutputAlias( "grant_type" )]
		internal string GrantType { get; set; }

		[OutputAlias( "code" )]
		internal string Code { get; set; }

		[OutputAlias( "redirect_uri" )]
		internal string RedirectUri { get; set; }

		[OutputAlias( "client_id" )]
		internal string ClientId { get; set; }
	}
}
