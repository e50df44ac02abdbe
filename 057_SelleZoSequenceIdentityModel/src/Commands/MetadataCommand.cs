/*
 * Publishes SAML service provider metadata for the default partner identity provider. It combines
 * the library configuration, the first local signing and encryption certificates found for that
 * provider, and endpoint URLs built from the module path. The resulting XML is returned as the
 * response body.
 */
using ComponentSpace.SAML2.Configuration;
using SelleZo.Sequence.IdentityModel.Diagnostics;
using SelleZo.Sequence.IdentityModel.Extensions;
using System.Linq;
using System.Web;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    internal class MetadataCommand : ICommand
    {
        /// <summary>
        /// The empty name makes the factory route an empty or "/" command path to this command.
        /// </summary>
        public const string Name = "";

        private ISamlOptions options;

        internal MetadataCommand(ISamlOptions options)
        {
            this.options = options;
        }

        #region [ ICommand members ]

        public CommandResult Run(HttpContextBase context)
        {
            var idp = options.PartnerIdentityProviders.Default;

            // Each lookup gives null when no certificate is found, and that null is passed on to
            // the exporter.
            var signingCertificate = ComponentSpace.SAML2.SAMLController.CertificateManager.GetLocalServiceProviderSignatureCertificates(null, idp.Name)?.FirstOrDefault();
            var encryptionCertificate = ComponentSpace.SAML2.SAMLController.CertificateManager.GetLocalServiceProviderEncryptionCertificates(null, idp.Name)?.FirstOrDefault();

            var entityDescriptor = MetadataExporter.Export(
                config: ComponentSpace.SAML2.SAMLController.Configuration,
                signingX509Certificate: signingCertificate,
                encryptionX509Certificate: encryptionCertificate,
                assertionConsumerServiceLocation: context.Request.ResolveUrl("~/" + options.ModulePath + "/" + "Acs"),
                singleLogoutServiceLocation: context.Request.ResolveUrl("~/" + options.ModulePath + "/" + LogoutCommand.Name),
                providerName: idp.Name);

            // Status and cacheability keep the constructor defaults, 200 OK and NoCache.
            var result = new CommandResult()
            {
                Content = entityDescriptor.ToXml().OuterXml,
                ContentType = "application/samlmetadata+xml",
            };

            Trace.TraceCommandResult(SelleZo.Sequence.Diagnostics.DiagnosticUtility.Host, result);

            return result;
        }

        #endregion [ ICommand members ]
    }
}
