/*
 * Abstract base for replies from the token request; subclasses read their fields in Parse.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages.AuthorizationCodeFlow
{
	internal abstract class TokenResponse : IIncomingMessage
	{
		public abstract void Parse( OpenIdConnectMessage message );
	}
}
