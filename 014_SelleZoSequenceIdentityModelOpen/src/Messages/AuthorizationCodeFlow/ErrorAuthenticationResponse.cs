/*
 * Reads an error reply to the authorization request, requiring both error and state, while
 * error_description and error_uri may be absent.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class ErrorAuthenticationResponse : AuthenticationResponse, IOAuthErrorResponse
	{
		public string Error { get; set; }
		public string ErrorDescription { get; set; }
		public string ErrorUri { get; set; }
		internal string State { get; set; }

		public override void Parse( OpenIdConnectMessage message )
		{
			if( message == null ) { throw new ArgumentNullException( "message" ); }
			// The checks run in order, so a message missing both error and state reports the
			// missing error; nothing is assigned until all checks pass.
			if( string.IsNullOrWhiteSpace( message.Error ) ) { throw new Exception( "message does not contain a paramter for error" ); }
			if( string.IsNullOrWhiteSpace( message.State ) ) { throw new Exception( "message does not contain a parameter for state" ); }

			Error = message.Error;
			ErrorDescription = message.ErrorDescription;
			ErrorUri = message.ErrorUri;
			State = message.State;
		}
	}
}
