/*
 * Acts as the SAML assertion consumer endpoint. It receives a SAML response through the binding
 * named in the query string and checks that the response status reports success. It then finds the
 * partner identity provider by the response issuer and enforces that provider's options for
 * response signing and for signed or encrypted assertions. Run calls the helpers in a fixed order,
 * and each helper either returns or throws, so any failed check stops the command. Once the checks
 * pass, the response XML is read again by a Saml2 token handler, which detects replays, validates
 * conditions and builds claims identities. The resulting principal answers a 303 redirect and is
 * also placed on the request and the current thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml;

using ComponentSpace.SAML2.Assertions;
using ComponentSpace.SAML2.Exceptions;
using ComponentSpace.SAML2.Protocols;

using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.IdentityModel.Bindings;
using SelleZo.Sequence.IdentityModel.Saml2;
using SelleZo.Sequence.IdentityModel.Utils;
using SelleZo.Sequence.IdentityModel.Diagnostics;
using System.IdentityModel.Services;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    /// <summary>
    /// Holds the SAML options it reads for partner identity providers, the service provider name
    /// and an optional fixed return URL.
    /// </summary>
    internal class AcsCommand : ICommand
    {
        /// <summary>
        /// Query string key whose value picks the binding that extracts the response XML and return
        /// URL.
        /// </summary>
        private const string bindingQueryParameter = "binding";
        private const string errorQueryParameter = "error";

        public const string Name = "Acs";

        private ISamlOptions options;

        internal AcsCommand(ISamlOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Throws on any failed check. Exceptions raised inside the try block are traced with this
        /// command and rethrown unchanged, while an unsuccessful status is thrown before the try
        /// and is not traced there.
        /// </summary>
        public CommandResult Run(HttpContextBase context)
        {
            if (context.Request == null) throw new ArgumentNullException(nameof(HttpContextBase.Request));

            XmlElement xml;
            string returnUrl;
            // May be null when the key is absent; it is handed to SamlBinding.Get unchanged.
            string binding = context.Request.QueryString[bindingQueryParameter];

            SamlBinding.Get(binding).ReceiveResponse(context.Request, out xml, out returnUrl);
            var sr = new SAMLResponse(xml);

            if (!sr.IsSuccess())
            {
                // Uses the status message sent by the identity provider when one is present,
                // otherwise a fixed text.
                throw new SamlException(sr.Status.StatusMessage?.Message ?? "SAML response is not successful");
            }

            try
            {
                // 1. Resolve Identity Provider.
                var idp = ResolveResponseIdentityProvider(sr);

                // 2. Assert SAML Response Signature.
                VerifyResponse(xml, idp);

                // 3. Assert InResponseTo is present unless the check is disabled.
                if (sr.InResponseTo == null && !idp.DisableInResponseToCheck)
                {
                    // A null InResponseTo marks a response that answers no request from this
                    // service provider, and it is accepted only when the provider's options turn
                    // the check off.
                    throw new ArgumentException($"InResponseTo null is not allowed for {sr.Issuer.NameIdentifier}");
                }

                // 4. Get Assertion (signed or encrypted).
                var assertion = GetSamlAssertion(context.Request, sr, idp);

                Trace.TraceAssertion(DiagnosticUtility.Host, assertion);

                // 5. Assert SAML Name Identifier.
                AssertSamlNameIdentifier(assertion);

                // 6. Initialize claims principal.
                var principal = InitClaimsPrincipal(context, xml, new Saml2PSecurityTokenHandler());

                // A configured ReturnUrl wins over the URL from the binding, and the binding's
                // string is parsed only when no ReturnUrl is set.
                var redirectPath = options?.ReturnUrl ?? new Uri(returnUrl);
                // SeeOther (303) makes the browser follow the Location with a GET instead of
                // reposting the SAML form.
                var result = new CommandResult
                {
                    HttpStatusCode = System.Net.HttpStatusCode.SeeOther,
                    Location = redirectPath,
                    Principal = principal
                };

                Trace.TraceCommandResult(DiagnosticUtility.Host, result);

                return result;
            }
            catch (Exception e)
            {
                Trace.TraceCommandFailure(DiagnosticUtility.Host, ToString(), e);
                // A bare throw keeps the original stack trace for callers.
                throw;
            }
        }

        private IPartnerIdentityProviderOptions ResolveResponseIdentityProvider(SAMLResponse response)
        {
            // Looks up the partner by the issuer's name identifier, so the issuer must match a
            // configured key exactly.
            return options.PartnerIdentityProviders[response.Issuer.NameIdentifier];
        }

        /// <summary>
        /// Prefers the specific issuer element and falls back to any issuer element in the XML; if
        /// both are empty it throws instead of returning an empty name.
        /// </summary>
        private static string GetIssuerName(XmlElement samlResponseXml)
        {
            string idpName = Issuer.GetIssuerName(samlResponseXml);
            if (string.IsNullOrEmpty(idpName))
            {
                // Check if any issuer was specified and use that.
                idpName = Issuer.GetAnyIssuerName(samlResponseXml);
            }

            if (string.IsNullOrEmpty(idpName))
            {
                throw new SamlException("The SAML message does not include an issuer");
            }

            return idpName;
        }

        /// <summary>
        /// Returns without any check when the provider does not want signed responses. Otherwise
        /// the response must carry a signature that verifies against one of the provider's
        /// configured certificates.
        /// </summary>
        private static void VerifyResponse(XmlElement samlResponseXml, IPartnerIdentityProviderOptions idp)
        {
            if (!idp.WantSAMLResponseSigned)
            {
                return;
            }

            if (!SAMLMessageSignature.IsSigned(samlResponseXml))
            {
                throw new SamlSignatureException("The SAML Response message received is not signed. Expecting a signed SAML Response. Verify configuration.");
            }

            VerifyResponseSignature(samlResponseXml, CertificateHelper.GetPartnerIdentityProviderSignatureCertificates(idp));
        }

        private static void VerifyResponseSignature(XmlElement samlResponseXml, IList<X509Certificate2> certificates)
        {
            // Verify signature with certificate.
            if (!certificates.Any(certificate => SAMLMessageSignature.Verify(samlResponseXml, certificate)))
            {
                throw new SAMLSignatureException("The SAML response signature failed to verify.");
            }
        }

        /// <summary>
        /// Checks unsigned assertions first, then signed ones, then encrypted ones, and uses only
        /// the first assertion of the first non-empty kind. For example, if an unsigned assertion
        /// is present and the provider wants signed assertions, this throws even if the response
        /// also holds a signed assertion.
        /// </summary>
        private SAMLAssertion GetSamlAssertion(HttpRequestBase request, SAMLResponse samlResponse, IPartnerIdentityProviderOptions idp)
        {
            IList<SAMLAssertion> unsignedAssertions = samlResponse.GetUnsignedAssertions();

            if (unsignedAssertions.Count > 0)
            {
                if (idp.WantAssertionEncrypted)
                {
                    throw new InvalidOperationException("SAML assertion is not encrypted");
                }
                if (idp.WantAssertionSigned)
                {
                    throw new InvalidOperationException("SAML assertion is not signed");
                }
                return unsignedAssertions[0];
            }

            IList<XmlElement> signedAssertionsXml = samlResponse.GetSignedAssertions();

            if (signedAssertionsXml.Count > 0)
            {
                // Verify the signature only.
                Trace.TraceSignature(DiagnosticUtility.Host);

                if (idp.WantAssertionEncrypted)
                {
                    throw new InvalidOperationException("SAML assertion is not encrypted");
                }

                var xml = signedAssertionsXml[0];

                // A signed assertion is verified only when the provider wants signed assertions;
                // otherwise it is returned unchecked. UseEmbeddedCertificate verifies with the
                // certificate inside the signature, and the other path accepts any configured
                // certificate.
                if (idp.WantAssertionSigned)
                {
                    bool verified = idp.UseEmbeddedCertificate
                        ? SAMLAssertionSignature.Verify(xml)
                        : CertificateHelper.GetPartnerIdentityProviderSignatureCertificates(idp).Any(certificate => SAMLAssertionSignature.Verify(xml, certificate));

                    if (!verified)
                    {
                        throw new SamlSignatureException("The SAML assertion signature failed to verify. ");
                    }
                }

                return new SAMLAssertion(xml);
            }

            IList<EncryptedAssertion> encryptedAssertions = samlResponse.GetEncryptedAssertions();

            if (encryptedAssertions.Count > 0)
            {
                // Tries each local encryption certificate registered for this provider, using the
                // key and data encryption methods from its options. A SAMLEncryptionException
                // becomes null so the next certificate is tried, and because Select is lazy,
                // FirstOrDefault stops decrypting at the first success.
                var decryptedAssertionXmlAndVerificationCertificate =
                    ComponentSpace.SAML2.SAMLController.CertificateManager.GetLocalServiceProviderEncryptionCertificates(null, idp.Name).Select(certificate =>
                    {
                        try
                        {
                            Trace.TraceDecryption(DiagnosticUtility.Host, certificate);
                            var xml = encryptedAssertions[0].DecryptToXml(certificate.PrivateKey, new EncryptionMethod(idp.KeyEncryptionMethod), new EncryptionMethod(idp.DataEncryptionMethod));
                            return new { xml, certificate };
                        }
                        catch (SAMLEncryptionException)
                        {
                            return null;
                        }
                    }).FirstOrDefault(xml => xml != null);

                // After decryption the signature is checked whenever one is present, regardless of
                // WantAssertionSigned, with the same embedded-or-configured certificate choice as
                // for signed assertions.
                if (SAMLAssertionSignature.IsSigned(decryptedAssertionXmlAndVerificationCertificate.xml))
                {

                    Trace.TraceSignature(DiagnosticUtility.Host);

                    if (idp.UseEmbeddedCertificate)
                    {
                        if (!SAMLAssertionSignature.Verify(decryptedAssertionXmlAndVerificationCertificate.xml))
                        {
                            throw new SamlSignatureException("The SAML assertion signature failed to verify.");
                        }
                    }
                    else
                    {
                        // Verify signature with certificate.
                        if (!CertificateHelper.GetPartnerIdentityProviderSignatureCertificates(idp).Any(certificate => SAMLAssertionSignature.Verify(decryptedAssertionXmlAndVerificationCertificate.xml, certificate)))
                        {
                            throw new SamlSignatureException("The SAML assertion signature failed to verify.");
                        }
                    }
                }

                return new SAMLAssertion(decryptedAssertionXmlAndVerificationCertificate.xml);
            }
            else
            {
                // Reached when the response has no assertions of any kind. A provider that wants
                // encryption gets the encryption error here, and any other provider falls through
                // to the "No assertions" error.
                if (idp.WantAssertionEncrypted)
                {
                    throw new InvalidOperationException("SAML assertion is not encrypted");
                }
            }

            throw new ArgumentException("No assertions in response");
        }

        /// <summary>
        /// Requires a subject NameID whose identifier is neither null nor empty, and throws
        /// otherwise.
        /// </summary>
        private static void AssertSamlNameIdentifier(SAMLAssertion samlAssertion)
        {
            string name = null;

            if (samlAssertion.Subject.NameID != null)
            {
                name = samlAssertion.Subject.NameID.NameIdentifier;
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The SAML assertion doesn't contain a subject name.");
            }
        }

        /// <summary>
        /// Rebuilds the response XML from its outer text and walks every node, so each SAML2 token
        /// the handler recognises adds one identity. A response with no recognised token yields a
        /// principal with no identities.
        /// </summary>
        private ClaimsPrincipal InitClaimsPrincipal(HttpContextBase context, XmlElement samlResponseXml, Saml2PSecurityTokenHandler handler)
        {
            ClaimsPrincipal principal;
            using (var stringReader = new StringReader(samlResponseXml.OuterXml))
            using (var reader = XmlReader.Create(stringReader))
            {
                var identities = new List<ClaimsIdentity>();
                while (reader.Read())
                {
                    if (handler.CanReadToken(reader))
                    {
                        var token = (System.IdentityModel.Tokens.Saml2SecurityToken)handler.ReadToken(reader);

                        // Replay detection runs before condition validation, so a replayed token
                        // is rejected even when its conditions would pass.
                        handler.DetectReplayedToken(token);

                        // The service provider name must be an absolute URI string, otherwise the
                        // Uri constructor throws.
                        var serviceProviderUri = new Uri(options.ServiceProvider.Name);

                        // Adds the service provider to the process-wide allowed audiences when it
                        // is missing, so later audience checks in any request accept tokens
                        // addressed to it.
                        if (!FederatedAuthentication.FederationConfiguration.IdentityConfiguration.AudienceRestriction.AllowedAudienceUris.Contains(serviceProviderUri))
                        {
                            FederatedAuthentication.FederationConfiguration.IdentityConfiguration.AudienceRestriction.AllowedAudienceUris.Add(serviceProviderUri);
                        }

                        // Whether the audience is checked depends on the configured audience mode
                        // and the token.
                        var enforceAudienceRestriction = handler.SamlSecurityTokenRequirement.ShouldEnforceAudienceRestriction(FederatedAuthentication.FederationConfiguration.IdentityConfiguration.AudienceRestriction.AudienceMode, token);

                        handler.ValidateConditions(token.Assertion.Conditions, enforceAudienceRestriction);

                        identities.Add(handler.CreateClaims(token));
                    }
                }
                principal = new ClaimsPrincipal(identities);

                // Setting both the HTTP context user and the thread principal makes the identity
                // visible to code that reads either one during the rest of the request.
                context.User = principal;
                System.Threading.Thread.CurrentPrincipal = principal;
            }
            return principal;
        }
    }
}
