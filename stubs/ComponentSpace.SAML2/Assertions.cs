// Stands in for the assertion classes of the SAML 2.0 library that part 057 calls (no registry serves
// it): issuers, name identifiers, assertions read from XML, their signatures, and encrypted
// assertions decrypted with System.Security.Cryptography.Xml.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using ComponentSpace.SAML2.Exceptions;

namespace ComponentSpace.SAML2.Assertions
{
    public class Issuer
    {
        public Issuer(string nameIdentifier)
        {
            NameIdentifier = nameIdentifier;
        }

        public Issuer(string nameIdentifier, string nameQualifier, string spNameQualifier, string format, string spProvidedID)
        {
            NameIdentifier = nameIdentifier;
            NameQualifier = nameQualifier;
            SPNameQualifier = spNameQualifier;
            Format = format;
            SPProvidedID = spProvidedID;
        }

        internal Issuer(XmlElement element)
        {
            NameIdentifier = element.InnerText.Trim();
            NameQualifier = SAMLXml.ReadAttribute(element, "NameQualifier");
            SPNameQualifier = SAMLXml.ReadAttribute(element, "SPNameQualifier");
            Format = SAMLXml.ReadAttribute(element, "Format");
            SPProvidedID = SAMLXml.ReadAttribute(element, "SPProvidedID");
        }

        public string NameIdentifier { get; set; }
        public string NameQualifier { get; set; }
        public string SPNameQualifier { get; set; }
        public string Format { get; set; }
        public string SPProvidedID { get; set; }

        /// <summary>
        /// The issuer of the message itself (its own Issuer child), or null.
        /// </summary>
        public static string GetIssuerName(XmlElement element)
        {
            XmlElement issuer = SAMLXml.Child(element, SAMLXml.AssertionNamespace, "Issuer");
            return issuer?.InnerText.Trim();
        }

        /// <summary>
        /// The first issuer anywhere in the message (an assertion's, when the message names none), or null.
        /// </summary>
        public static string GetAnyIssuerName(XmlElement element)
        {
            XmlNodeList issuers = element.GetElementsByTagName("Issuer", SAMLXml.AssertionNamespace);
            return issuers.Count > 0 ? issuers[0].InnerText.Trim() : null;
        }

        internal XmlElement ToXml(XmlDocument document)
        {
            XmlElement element = document.CreateElement("saml", "Issuer", SAMLXml.AssertionNamespace);
            if (!string.IsNullOrEmpty(NameQualifier)) element.SetAttribute("NameQualifier", NameQualifier);
            if (!string.IsNullOrEmpty(SPNameQualifier)) element.SetAttribute("SPNameQualifier", SPNameQualifier);
            if (!string.IsNullOrEmpty(Format)) element.SetAttribute("Format", Format);
            if (!string.IsNullOrEmpty(SPProvidedID)) element.SetAttribute("SPProvidedID", SPProvidedID);
            element.InnerText = NameIdentifier ?? string.Empty;
            return element;
        }
    }

    public class NameID
    {
        public NameID(string nameIdentifier)
        {
            NameIdentifier = nameIdentifier;
        }

        internal NameID(XmlElement element)
        {
            NameIdentifier = element.InnerText.Trim();
            Format = SAMLXml.ReadAttribute(element, "Format");
        }

        public string NameIdentifier { get; set; }
        public string Format { get; set; }

        internal XmlElement ToXml(XmlDocument document)
        {
            XmlElement element = document.CreateElement("saml", "NameID", SAMLXml.AssertionNamespace);
            if (!string.IsNullOrEmpty(Format)) element.SetAttribute("Format", Format);
            element.InnerText = NameIdentifier ?? string.Empty;
            return element;
        }
    }

    public class Subject
    {
        internal Subject(XmlElement element)
        {
            XmlElement nameID = SAMLXml.Child(element, SAMLXml.AssertionNamespace, "NameID");
            NameID = nameID == null ? null : new NameID(nameID);
        }

        public NameID NameID { get; set; }
    }

    public abstract class Condition
    {
    }

    public class Audience
    {
        public Audience(string uri)
        {
            URI = uri;
        }

        public string URI { get; set; }
    }

    public class AudienceRestriction : Condition
    {
        internal AudienceRestriction(XmlElement element)
        {
            Audiences = new List<Audience>();
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement audience && audience.LocalName == "Audience" && audience.NamespaceURI == SAMLXml.AssertionNamespace)
                {
                    Audiences.Add(new Audience(audience.InnerText.Trim()));
                }
            }
        }

        public IList<Audience> Audiences { get; private set; }
    }

    public class Conditions
    {
        internal Conditions(XmlElement element)
        {
            NotBefore = SAMLXml.ReadTime(element, "NotBefore");
            NotOnOrAfter = SAMLXml.ReadTime(element, "NotOnOrAfter");
            ConditionsList = new List<Condition>();
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement condition && condition.LocalName == "AudienceRestriction" && condition.NamespaceURI == SAMLXml.AssertionNamespace)
                {
                    ConditionsList.Add(new AudienceRestriction(condition));
                }
            }
        }

        public DateTime? NotBefore { get; set; }
        public DateTime? NotOnOrAfter { get; set; }
        public IList<Condition> ConditionsList { get; private set; }
    }

    /// <summary>
    /// An assertion read from its XML: issuer, subject and conditions.
    /// </summary>
    public class SAMLAssertion
    {
        public SAMLAssertion(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element.LocalName != "Assertion" || element.NamespaceURI != SAMLXml.AssertionNamespace)
            {
                throw new SAMLProtocolException("The XML is not a SAML assertion.");
            }

            ID = SAMLXml.ReadAttribute(element, "ID");
            IssueInstant = SAMLXml.ReadTime(element, "IssueInstant");

            XmlElement issuer = SAMLXml.Child(element, SAMLXml.AssertionNamespace, "Issuer");
            Issuer = issuer == null ? null : new Issuer(issuer);

            XmlElement subject = SAMLXml.Child(element, SAMLXml.AssertionNamespace, "Subject");
            Subject = subject == null ? null : new Subject(subject);

            XmlElement conditions = SAMLXml.Child(element, SAMLXml.AssertionNamespace, "Conditions");
            Conditions = conditions == null ? null : new Conditions(conditions);
        }

        public string ID { get; set; }
        public DateTime? IssueInstant { get; set; }
        public Issuer Issuer { get; set; }
        public Subject Subject { get; set; }
        public Conditions Conditions { get; set; }
    }

    /// <summary>
    /// The enveloped XML signature of an assertion.
    /// </summary>
    public static class SAMLAssertionSignature
    {
        public static bool IsSigned(XmlElement assertionElement)
        {
            return SAMLXml.Signature(assertionElement) != null;
        }

        /// <summary>
        /// Verifies with the certificate that the signature itself carries.
        /// </summary>
        public static bool Verify(XmlElement assertionElement)
        {
            return SAMLXml.Verify(assertionElement, null);
        }

        public static bool Verify(XmlElement assertionElement, X509Certificate2 x509Certificate)
        {
            if (x509Certificate == null)
            {
                throw new ArgumentNullException("x509Certificate");
            }

            return SAMLXml.Verify(assertionElement, x509Certificate);
        }
    }

    /// <summary>
    /// An EncryptedAssertion: an xenc:EncryptedData whose key is an xenc:EncryptedKey (inside its
    /// KeyInfo or beside it) encrypted to the receiver's RSA key.
    /// </summary>
    public class EncryptedAssertion
    {
        private readonly XmlElement element;

        public EncryptedAssertion(XmlElement element)
        {
            this.element = element ?? throw new ArgumentNullException("element");
        }

        /// <summary>
        /// Decrypts the assertion; the methods given are used where the XML names none.
        /// </summary>
        public XmlElement DecryptToXml(AsymmetricAlgorithm key, EncryptionMethod keyEncryptionMethod, EncryptionMethod dataEncryptionMethod)
        {
            try
            {
                RSA rsa = key as RSA;
                if (rsa == null)
                {
                    throw new SAMLEncryptionException("No RSA private key to decrypt the assertion with.");
                }

                XmlElement encryptedDataElement = SAMLXml.Child(element, EncryptedXml.XmlEncNamespaceUrl, "EncryptedData");
                if (encryptedDataElement == null)
                {
                    throw new SAMLEncryptionException("The encrypted assertion holds no EncryptedData.");
                }

                var encryptedData = new EncryptedData();
                encryptedData.LoadXml(encryptedDataElement);

                XmlNodeList keys = encryptedDataElement.GetElementsByTagName("EncryptedKey", EncryptedXml.XmlEncNamespaceUrl);
                XmlElement encryptedKeyElement = keys.Count > 0 ? (XmlElement)keys[0] : SAMLXml.Child(element, EncryptedXml.XmlEncNamespaceUrl, "EncryptedKey");
                if (encryptedKeyElement == null)
                {
                    throw new SAMLEncryptionException("The encrypted assertion holds no EncryptedKey.");
                }

                var encryptedKey = new EncryptedKey();
                encryptedKey.LoadXml(encryptedKeyElement);

                string keyAlgorithm = encryptedKey.EncryptionMethod?.KeyAlgorithm ?? keyEncryptionMethod?.KeyAlgorithm;
                byte[] symmetricKey = EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, rsa, keyAlgorithm == EncryptedXml.XmlEncRSAOAEPUrl);

                string dataAlgorithm = encryptedData.EncryptionMethod?.KeyAlgorithm ?? dataEncryptionMethod?.KeyAlgorithm;
                SymmetricAlgorithm symmetricAlgorithm;
                switch (dataAlgorithm)
                {
                    case EncryptedXml.XmlEncAES128Url:
                    case EncryptedXml.XmlEncAES192Url:
                    case EncryptedXml.XmlEncAES256Url:
                        symmetricAlgorithm = new RijndaelManaged();
                        break;
                    case EncryptedXml.XmlEncTripleDESUrl:
                        symmetricAlgorithm = new TripleDESCryptoServiceProvider();
                        break;
                    default:
                        throw new SAMLEncryptionException("Unsupported data encryption method " + dataAlgorithm);
                }

                using (symmetricAlgorithm)
                {
                    symmetricAlgorithm.Key = symmetricKey;
                    byte[] plain = new EncryptedXml().DecryptData(encryptedData, symmetricAlgorithm);
                    return SAMLXml.Load(Encoding.UTF8.GetString(plain));
                }
            }
            catch (SAMLEncryptionException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SAMLEncryptionException("Failed to decrypt the assertion.", e);
            }
        }
    }
}
