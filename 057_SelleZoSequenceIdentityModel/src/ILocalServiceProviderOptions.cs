/*
 * Local service provider settings: the shared provider options plus a settable assertion consumer
 * service URL.
 */
namespace SelleZo.Sequence.IdentityModel
{
    internal interface ILocalServiceProviderOptions : IProviderOptions
    {
        string AssertionConsumerServiceUrl { get; set; }
    }
}
