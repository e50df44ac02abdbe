/*
 * Declares an empty class marked with IMessage; it has no members.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages
{
	class OpenIdConnectMessage : IMessage
	{
	}
}
