/*
 * Reads signature certificates from ComponentSpace's certificate manager, keyed by the provider's
 * Name.
 */
namespace SelleZo.Sequence.IdentityModel.Utils
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using SelleZo.Sequence.IdentityModel.Configuration;

    using global::ComponentSpace.SAML2;

    internal static class CertificateHelper
    {
        internal static X509Certificate2 GetLocalServiceProviderSignatureCertificate(IProviderOptions idp)
        {
            // Only the first local SP certificate is used; null comes back when none is registered
            // for this name.
            return SAMLController.CertificateManager
                .GetLocalServiceProviderSignatureCertificates(null, idp.Name)
                .FirstOrDefault();
        }

        internal static IList<X509Certificate2> GetPartnerIdentityProviderSignatureCertificates(this IPartnerProviderOptions idp)
        {
            // Returns the whole list for the partner name, not just the first certificate.
            return SAMLController.CertificateManager.GetPartnerIdentityProviderSignatureCertificates(null, idp.Name);
        }
    }
}
