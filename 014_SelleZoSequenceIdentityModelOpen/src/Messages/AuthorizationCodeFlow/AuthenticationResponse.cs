/*
 * Abstract base for authorization responses; each subclass fills its own fields from a received
 * message in Parse.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	internal abstract class AuthenticationResponse : IIncomingMessage
	{
		public abstract void Parse( OpenIdConnectMessage message );
	}
}
