/*
 * Reads a successful authorization reply, keeping the code and state; both must be present and
 * non-blank or Parse throws before assigning anything.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	class SuccessfulAuthenticationResponse : AuthenticationResponse
	{
		internal string Code { get; set; }
		internal string State { get; set; }

		public override void Parse( OpenIdConnectMessage message )
		{
			if( message == null ) { throw new ArgumentNullException( "message" ); }
			if( string.IsNullOrWhiteSpace( message.Code ) ) { throw new Exception( "message does not contain a paramter for code" ); }
			if( string.IsNullOrWhiteSpace( message.State ) ) { throw new Exception( "message does not contain a parameter for state" ); }

			// These fields are assigned only after both checks pass, so a failed Parse leaves the
			// object unchanged.
			Code = message.Code;
			State = message.State;
		}
	}
}
