/*
 * Partner identity providers, looked up by name, with a default entry and a count.
 */
namespace SelleZo.Sequence.IdentityModel
{
    internal interface IPartnerIdentityProviders
    {
        IPartnerIdentityProviderOptions this[string name] { get; }
        /// <summary>
        /// SignInCommand checks Count before reading Default, while MetadataCommand and
        /// LogoutCommand read providers directly.
        /// </summary>
        IPartnerIdentityProviderOptions Default { get; }
        int Count { get; }
    }
}
