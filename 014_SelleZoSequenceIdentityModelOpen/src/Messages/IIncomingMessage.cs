/*
 * Contract for filling a message object from a parsed OpenIdConnectMessage.
 */
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages
{
    internal interface IIncomingMessage
    {
        void Parse(OpenIdConnectMessage message);

    }
}
