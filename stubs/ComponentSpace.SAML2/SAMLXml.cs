// Stands in for the SAML 2.0 library that part 057 calls (no registry serves it): the XML names,
// times and the enveloped XML signatures (System.Security.Cryptography.Xml.SignedXml) that its
// message and assertion classes share.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ComponentSpace.SAML2
{
    internal static class SAMLXml
    {
        internal const string AssertionNamespace = "urn:oasis:names:tc:SAML:2.0:assertion";
        internal const string ProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";
        internal const string MetadataNamespace = "urn:oasis:names:tc:SAML:2.0:metadata";
        internal const string SuccessStatus = "urn:oasis:names:tc:SAML:2.0:status:Success";
        internal const string RsaSha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        internal const string Sha256 = "http://www.w3.org/2001/04/xmlenc#sha256";

        internal static XmlDocument NewDocument()
        {
            return new XmlDocument { PreserveWhitespace = true };
        }

        internal static XmlElement Load(string xml)
        {
            XmlDocument document = NewDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        internal static string NewID()
        {
            return "_" + Guid.NewGuid().ToString("N");
        }

        internal static string ToXmlTime(DateTime time)
        {
            return time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        internal static DateTime? ReadTime(XmlElement element, string attribute)
        {
            string value = element.GetAttribute(attribute);
            return string.IsNullOrEmpty(value) ? (DateTime?)null : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
        }

        internal static string ReadAttribute(XmlElement element, string attribute)
        {
            return element.HasAttribute(attribute) ? element.GetAttribute(attribute) : null;
        }

        internal static XmlElement Child(XmlElement element, string namespaceUri, string localName)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement child && child.LocalName == localName && child.NamespaceURI == namespaceUri)
                {
                    return child;
                }
            }

            return null;
        }

        internal static XmlElement Signature(XmlElement element)
        {
            return Child(element, SignedXml.XmlDsigNamespaceUrl, "Signature");
        }

        /// <summary>
        /// Signs the element with an enveloped signature over its ID, placed after its Issuer as the
        /// SAML schema orders it.
        /// </summary>
        internal static void Sign(XmlElement element, AsymmetricAlgorithm key, X509Certificate2 certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            string id = element.GetAttribute("ID");
            if (string.IsNullOrEmpty(id))
            {
                id = NewID();
                element.SetAttribute("ID", id);
            }

            var signedXml = new SignedXml(element) { SigningKey = key };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = string.IsNullOrEmpty(signatureMethod) ? RsaSha256 : signatureMethod;

            var reference = new Reference("#" + id) { DigestMethod = string.IsNullOrEmpty(digestMethod) ? Sha256 : digestMethod };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            var canonicalization = new XmlDsigExcC14NTransform();
            if (!string.IsNullOrEmpty(inclusiveNamespacesPrefixList))
            {
                canonicalization.InclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList;
            }
            reference.AddTransform(canonicalization);
            signedXml.AddReference(reference);

            if (certificate != null)
            {
                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificate));
                signedXml.KeyInfo = keyInfo;
            }

            signedXml.ComputeSignature();

            XmlNode signature = element.OwnerDocument.ImportNode(signedXml.GetXml(), true);
            XmlElement issuer = Child(element, AssertionNamespace, "Issuer");
            if (issuer != null)
            {
                element.InsertAfter(signature, issuer);
            }
            else
            {
                element.PrependChild(signature);
            }
        }

        /// <summary>
        /// Checks the element's own enveloped signature: its one reference must name this element, and
        /// the signature must verify with the certificate's key, or with the key the signature
        /// carries when no certificate is given.
        /// </summary>
        internal static bool Verify(XmlElement element, X509Certificate2 certificate)
        {
            XmlElement signature = Signature(element);
            if (signature == null)
            {
                return false;
            }

            var signedXml = new SignedXml(element);
            signedXml.LoadXml(signature);

            if (signedXml.SignedInfo.References.Count != 1)
            {
                return false;
            }

            string uri = ((Reference)signedXml.SignedInfo.References[0]).Uri;
            bool referencesElement = uri == "#" + element.GetAttribute("ID")
                || (uri == string.Empty && element == element.OwnerDocument.DocumentElement);
            if (!referencesElement)
            {
                return false;
            }

            try
            {
                return certificate == null ? signedXml.CheckSignature() : signedXml.CheckSignature(certificate, true);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
