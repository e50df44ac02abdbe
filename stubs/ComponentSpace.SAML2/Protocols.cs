// Stands in for the protocol message classes of the SAML 2.0 library that part 057 calls (no registry
// serves it): responses read from XML, authentication and logout requests written as XML, and the
// enveloped signatures of messages.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ComponentSpace.SAML2.Assertions;
using ComponentSpace.SAML2.Exceptions;

namespace ComponentSpace.SAML2.Protocols
{
    public class StatusCode
    {
        public StatusCode(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
    }

    public class StatusMessage
    {
        public StatusMessage(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }

    public class Status
    {
        internal Status(XmlElement element)
        {
            XmlElement code = SAMLXml.Child(element, SAMLXml.ProtocolNamespace, "StatusCode");
            StatusCode = code == null ? null : new StatusCode(code.GetAttribute("Value"));
            XmlElement message = SAMLXml.Child(element, SAMLXml.ProtocolNamespace, "StatusMessage");
            StatusMessage = message == null ? null : new StatusMessage(message.InnerText);
        }

        public StatusCode StatusCode { get; set; }
        public StatusMessage StatusMessage { get; set; }
    }

    /// <summary>
    /// What a SAML response and a logout response share: issuer, status and the request answered.
    /// </summary>
    public abstract class StatusResponseType
    {
        protected StatusResponseType(XmlElement element, string localName)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (element.LocalName != localName || element.NamespaceURI != SAMLXml.ProtocolNamespace)
            {
                throw new SAMLProtocolException("The XML is not a SAML " + localName + ".");
            }

            ID = SAMLXml.ReadAttribute(element, "ID");
            InResponseTo = SAMLXml.ReadAttribute(element, "InResponseTo");
            Destination = SAMLXml.ReadAttribute(element, "Destination");
            IssueInstant = SAMLXml.ReadTime(element, "IssueInstant");

            XmlElement issuer = SAMLXml.Child(element, SAMLXml.AssertionNamespace, "Issuer");
            Issuer = issuer == null ? null : new Issuer(issuer);

            XmlElement status = SAMLXml.Child(element, SAMLXml.ProtocolNamespace, "Status");
            Status = status == null ? null : new Status(status);
        }

        public string ID { get; set; }
        public string InResponseTo { get; set; }
        public string Destination { get; set; }
        public DateTime? IssueInstant { get; set; }
        public Issuer Issuer { get; set; }
        public Status Status { get; set; }

        public bool IsSuccess()
        {
            return Status?.StatusCode?.Code == SAMLXml.SuccessStatus;
        }
    }

    /// <summary>
    /// A samlp:Response and the assertions it carries: plain, signed or encrypted.
    /// </summary>
    public class SAMLResponse : StatusResponseType
    {
        private readonly XmlElement element;

        public SAMLResponse(XmlElement element) : base(element, "Response")
        {
            this.element = element;
        }

        public IList<SAMLAssertion> GetUnsignedAssertions()
        {
            var assertions = new List<SAMLAssertion>();
            foreach (XmlElement assertion in Children("Assertion", SAMLXml.AssertionNamespace))
            {
                if (!SAMLAssertionSignature.IsSigned(assertion))
                {
                    assertions.Add(new SAMLAssertion(assertion));
                }
            }

            return assertions;
        }

        public IList<XmlElement> GetSignedAssertions()
        {
            var assertions = new List<XmlElement>();
            foreach (XmlElement assertion in Children("Assertion", SAMLXml.AssertionNamespace))
            {
                if (SAMLAssertionSignature.IsSigned(assertion))
                {
                    assertions.Add(assertion);
                }
            }

            return assertions;
        }

        public IList<EncryptedAssertion> GetEncryptedAssertions()
        {
            var assertions = new List<EncryptedAssertion>();
            foreach (XmlElement assertion in Children("EncryptedAssertion", SAMLXml.AssertionNamespace))
            {
                assertions.Add(new EncryptedAssertion(assertion));
            }

            return assertions;
        }

        private IEnumerable<XmlElement> Children(string localName, string namespaceUri)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement child && child.LocalName == localName && child.NamespaceURI == namespaceUri)
                {
                    yield return child;
                }
            }
        }
    }

    public class LogoutResponse : StatusResponseType
    {
        public LogoutResponse(XmlElement element) : base(element, "LogoutResponse")
        {
        }
    }

    public class NameIDPolicy
    {
        public NameIDPolicy(string format, string spNameQualifier, bool allowCreate)
        {
            Format = format;
            SPNameQualifier = spNameQualifier;
            AllowCreate = allowCreate;
        }

        public string Format { get; set; }
        public string SPNameQualifier { get; set; }
        public bool AllowCreate { get; set; }

        internal XmlElement ToXml(XmlDocument document)
        {
            XmlElement element = document.CreateElement("samlp", "NameIDPolicy", SAMLXml.ProtocolNamespace);
            if (!string.IsNullOrEmpty(Format)) element.SetAttribute("Format", Format);
            if (!string.IsNullOrEmpty(SPNameQualifier)) element.SetAttribute("SPNameQualifier", SPNameQualifier);
            element.SetAttribute("AllowCreate", AllowCreate ? "true" : "false");
            return element;
        }
    }

    /// <summary>
    /// What the requests share: ID, version, time, destination and issuer.
    /// </summary>
    public abstract class RequestAbstractType
    {
        protected RequestAbstractType()
        {
            ID = SAMLXml.NewID();
            IssueInstant = DateTime.UtcNow;
        }

        public string ID { get; set; }
        public DateTime IssueInstant { get; set; }
        public string Destination { get; set; }
        public Issuer Issuer { get; set; }

        protected XmlElement CreateElement(string localName)
        {
            XmlDocument document = SAMLXml.NewDocument();
            XmlElement element = document.CreateElement("samlp", localName, SAMLXml.ProtocolNamespace);
            element.SetAttribute("xmlns:saml", SAMLXml.AssertionNamespace);
            element.SetAttribute("ID", ID);
            element.SetAttribute("Version", "2.0");
            element.SetAttribute("IssueInstant", SAMLXml.ToXmlTime(IssueInstant));
            if (!string.IsNullOrEmpty(Destination)) element.SetAttribute("Destination", Destination);
            document.AppendChild(element);
            if (Issuer != null) element.AppendChild(Issuer.ToXml(document));
            return element;
        }
    }

    public class AuthnRequest : RequestAbstractType
    {
        public bool ForceAuthn { get; set; }
        public NameIDPolicy NameIDPolicy { get; set; }
        public string ProtocolBinding { get; set; }
        public string AssertionConsumerServiceURL { get; set; }

        public XmlElement ToXml()
        {
            XmlElement element = CreateElement("AuthnRequest");
            element.SetAttribute("ForceAuthn", ForceAuthn ? "true" : "false");
            if (!string.IsNullOrEmpty(ProtocolBinding)) element.SetAttribute("ProtocolBinding", ProtocolBinding);
            if (!string.IsNullOrEmpty(AssertionConsumerServiceURL)) element.SetAttribute("AssertionConsumerServiceURL", AssertionConsumerServiceURL);
            if (NameIDPolicy != null) element.AppendChild(NameIDPolicy.ToXml(element.OwnerDocument));
            return element;
        }
    }

    public class LogoutRequest : RequestAbstractType
    {
        public DateTime? NotOnOrAfter { get; set; }
        public NameID NameID { get; set; }

        public XmlElement ToXml()
        {
            XmlElement element = CreateElement("LogoutRequest");
            if (NotOnOrAfter.HasValue) element.SetAttribute("NotOnOrAfter", SAMLXml.ToXmlTime(NotOnOrAfter.Value));
            if (NameID != null) element.AppendChild(NameID.ToXml(element.OwnerDocument));
            return element;
        }
    }

    /// <summary>
    /// The enveloped XML signature of a protocol message.
    /// </summary>
    public static class SAMLMessageSignature
    {
        public static bool IsSigned(XmlElement messageElement)
        {
            return SAMLXml.Signature(messageElement) != null;
        }

        public static bool Verify(XmlElement messageElement, X509Certificate2 x509Certificate)
        {
            if (x509Certificate == null)
            {
                throw new ArgumentNullException("x509Certificate");
            }

            return SAMLXml.Verify(messageElement, x509Certificate);
        }

        public static void Generate(XmlElement messageElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate)
        {
            SAMLXml.Sign(messageElement, signingKey, x509Certificate, null, null, null);
        }

        public static void Generate(XmlElement messageElement, AsymmetricAlgorithm signingKey, X509Certificate2 x509Certificate, string inclusiveNamespacesPrefixList, string digestMethod, string signatureMethod)
        {
            SAMLXml.Sign(messageElement, signingKey, x509Certificate, inclusiveNamespacesPrefixList, digestMethod, signatureMethod);
        }
    }
}
