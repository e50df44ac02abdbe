namespace SelleZo.Licensing
{
    using System;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using SelleZo.Licensing.Utils;

    /// <summary>
    /// A license carrying the signature of its digest. It is valid only when the signature
    /// verifies against the product's public key and every constraint passes.
    /// </summary>
    public class SignedLicense : License
    {
        [XmlElement(ElementName = "signature")]
        public Signature Signature
        {
            get { return Root["signature"] as Signature; }
        }

        /// <summary>
        /// Checks the signature with the key of a <see cref="UseLicenseValidationManager"/>, then
        /// the constraints. Any other manager has no key, so the signature cannot verify.
        /// </summary>
        public override void Validate(LicenseValidationManager manager)
        {
            Signature signature = this.Signature;
            if (signature == null || signature.Value == null)
            {
                manager.Errors.Add(new LicenseValidationError(ResourceStrings.ExSignedLicenseSignatureMissing));
            }
            else
            {
                UseLicenseValidationManager useManager = manager as UseLicenseValidationManager;
                if (useManager == null || !VerifySignature(useManager.Key, signature))
                {
                    manager.Errors.Add(new LicenseValidationError(ResourceStrings.ValErrorSignedLicenseInvalidSignature));
                }
            }

            if (manager.Errors.Count > 0)
            {
                ThrowUtil.ThrowLicenseValidationException(manager.Errors[0]);
            }

            base.Validate(manager);
        }

        private bool VerifySignature(SignedLicenseKey key, Signature signature)
        {
            SignatureDescription description = CryptoConfig.CreateFromName(signature.Method) as SignatureDescription;
            if (description == null)
            {
                ThrowUtil.ThrowLicenseException(ResourceStrings.ExCryptoSignatureDescriptionNotCreated, signature.Method);
            }

            AsymmetricSignatureDeformatter deformatter = null;
            try
            {
                deformatter = description.CreateDeformatter(key.Key);
            }
            catch (Exception e)
            {
                ThrowUtil.ThrowLicenseException(ResourceStrings.ExSignedLicenseKeyAsymmetricAlgorithmNotSupported, e, key.Key.SignatureAlgorithm, signature.Method);
            }

            byte[] hash = description.CreateDigest().ComputeHash(GetDigest());
            try
            {
                return deformatter.VerifySignature(hash, signature.Value);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
