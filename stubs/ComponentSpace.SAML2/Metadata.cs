// Stands in for the metadata export of the SAML 2.0 library that part 057 calls (no registry serves
// it): the local service provider's entity descriptor, with its keys and endpoints.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentSpace.SAML2.Metadata;

namespace ComponentSpace.SAML2.Metadata
{
    public class EntityDescriptor
    {
        private readonly XmlElement element;

        internal EntityDescriptor(XmlElement element)
        {
            this.element = element;
        }

        public XmlElement ToXml()
        {
            return element;
        }
    }
}

namespace ComponentSpace.SAML2.Configuration
{
    public static class MetadataExporter
    {
        private const string PostBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
        private const string RedirectBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";

        /// <summary>
        /// The service provider's metadata; providerName names the partner identity provider whose
        /// settings say whether requests are signed and assertions wanted signed, and by which binding
        /// logout travels.
        /// </summary>
        public static EntityDescriptor Export(SAMLConfiguration config, X509Certificate2 signingX509Certificate, X509Certificate2 encryptionX509Certificate, string assertionConsumerServiceLocation, string singleLogoutServiceLocation, string providerName)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            LocalServiceProviderConfiguration local = config.LocalServiceProviderConfiguration ?? SAMLController.GetLocalServiceProvider(config.ID);
            PartnerIdentityProviderConfiguration partner = config.GetPartnerIdentityProvider(providerName) ?? SAMLController.GetPartnerIdentityProvider(config.ID, providerName);

            XmlDocument document = SAMLXml.NewDocument();
            XmlElement entity = document.CreateElement("md", "EntityDescriptor", SAMLXml.MetadataNamespace);
            entity.SetAttribute("entityID", local?.Name ?? string.Empty);
            document.AppendChild(entity);

            XmlElement sp = document.CreateElement("md", "SPSSODescriptor", SAMLXml.MetadataNamespace);
            sp.SetAttribute("AuthnRequestsSigned", partner != null && partner.SignAuthnRequest ? "true" : "false");
            sp.SetAttribute("WantAssertionsSigned", partner != null && partner.WantAssertionSigned ? "true" : "false");
            sp.SetAttribute("protocolSupportEnumeration", SAMLXml.ProtocolNamespace);
            entity.AppendChild(sp);

            AddKey(sp, "signing", signingX509Certificate);
            AddKey(sp, "encryption", encryptionX509Certificate);

            if (!string.IsNullOrEmpty(singleLogoutServiceLocation))
            {
                XmlElement logout = document.CreateElement("md", "SingleLogoutService", SAMLXml.MetadataNamespace);
                logout.SetAttribute("Binding", string.IsNullOrEmpty(partner?.SingleLogoutServiceBinding) ? RedirectBinding : partner.SingleLogoutServiceBinding);
                logout.SetAttribute("Location", singleLogoutServiceLocation);
                sp.AppendChild(logout);
            }

            if (!string.IsNullOrEmpty(partner?.NameIDFormat))
            {
                XmlElement format = document.CreateElement("md", "NameIDFormat", SAMLXml.MetadataNamespace);
                format.InnerText = partner.NameIDFormat;
                sp.AppendChild(format);
            }

            XmlElement acs = document.CreateElement("md", "AssertionConsumerService", SAMLXml.MetadataNamespace);
            acs.SetAttribute("Binding", PostBinding);
            acs.SetAttribute("Location", assertionConsumerServiceLocation);
            acs.SetAttribute("index", "0");
            acs.SetAttribute("isDefault", "true");
            sp.AppendChild(acs);

            return new EntityDescriptor(entity);
        }

        private static void AddKey(XmlElement sp, string use, X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return;
            }

            XmlElement key = sp.OwnerDocument.CreateElement("md", "KeyDescriptor", SAMLXml.MetadataNamespace);
            key.SetAttribute("use", use);
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            key.AppendChild(sp.OwnerDocument.ImportNode(keyInfo.GetXml(), true));
            sp.AppendChild(key);
        }
    }
}
