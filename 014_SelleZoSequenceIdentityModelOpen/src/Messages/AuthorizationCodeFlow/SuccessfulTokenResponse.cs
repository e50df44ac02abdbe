/*
 * Reads a successful token reply, requiring an ID token, expires_in and an access token, while a
 * refresh token and a token type are optional.
 */
using System;

using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class SuccessfulTokenResponse : TokenResponse
	{
		internal string AccessToken { get; set; }
		internal string ExpiresIn { get; set; }
		internal string IdToken { get; set; }
		internal string RefreshToken { get; set; }
		internal string TokenType { get; set; }

		public override void Parse( OpenIdConnectMessage message )
		{
			if( message == null ) { throw new ArgumentNullException( "message" ); }
			// The ID token is checked first, so a reply lacking every value reports the missing
			// IdToken.
			if( string.IsNullOrWhiteSpace( message.IdToken ) ) { throw new Exception( "message does not contain an IdToken" ); }
			if( string.IsNullOrWhiteSpace( message.ExpiresIn ) ) { throw new Exception( "message does not contain an expires_in value" ); }
			if( string.IsNullOrWhiteSpace( message.AccessToken ) ) { throw new Exception( "message does not contain an access_token" ); }

			AccessToken = message.AccessToken;
			ExpiresIn = message.ExpiresIn;
			IdToken = message.IdToken;
			// RefreshToken and TokenType are copied without checks and may be null; ExpiresIn
			// stays the raw string from the message.
			RefreshToken = message.RefreshToken;
			TokenType = message.TokenType;
		}
	}
}
