/*
 * Contract for an outgoing message that produces an IResponse when executed.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages
{
    interface IOutgoingMessage
    {
        IResponse Execute();
    }
}
