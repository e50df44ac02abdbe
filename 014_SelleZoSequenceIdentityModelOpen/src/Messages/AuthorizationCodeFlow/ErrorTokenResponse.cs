/*
 * Reads an error reply from the token request; unlike the authorization error reply it requires no
 * state, only an error.
 */
using System;

using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class ErrorTokenResponse : TokenResponse, IOAuthErrorResponse
	{
		public string Error { get; set; }
		public string ErrorDescription { get; set; }
		public string ErrorUri { get; set; }

		public override void Parse( OpenIdConnectMessage message )
		{
			if( message == null ) { throw new ArgumentNullException( "message" ); }
			if( string.IsNullOrWhiteSpace( message.Error ) ) { throw new Exception( "message does not contain a paramter for error" ); }

			Error = message.Error;
			// Description and URI are optional and are copied as they come, so they may be null.
			ErrorDescription = message.ErrorDescription;
			ErrorUri = message.ErrorUri;
		}
	}
}
