/*
 * Per-identity-provider settings layered on the partner and provider options. SignInCommand picks
 * its binding from SingleSignOnServiceBinding, and LogoutCommand checks response signatures only
 * when WantSAMLResponseSigned is true.
 */
namespace SelleZo.Sequence.IdentityModel
{
    internal interface IPartnerIdentityProviderOptions : IPartnerProviderOptions, IProviderOptions
    {
        bool DisableAssertionReplayCheck { get; }
        bool DisableAudienceRestrictionCheck { get; }
        bool DisableAuthnContextCheck { get; }
        bool DisableRecipientCheck { get; }
        bool DisableTimePeriodCheck { get; }
        bool ForceAuthn { get; }
        bool OverridePendingAuthnRequest { get; }
        string ProviderName { get; }
        bool SignAuthnRequest { get; }
        string SingleSignOnServiceBinding { get; }
        string SingleSignOnServiceUrl { get; }
        bool WantAssertionEncrypted { get; }
        bool WantAssertionOrResponseSigned { get; }
        bool WantAssertionSigned { get; }
        bool WantSAMLResponseSigned { get; }
    }
}
