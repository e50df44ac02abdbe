namespace SelleZo.Licensing
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Validation of a license for use, with the product's public key to check its signature.
    /// </summary>
    public class UseLicenseValidationManager : LicenseValidationManager
    {
        private SignedLicenseKey key;

        public UseLicenseValidationManager(SignedLicenseKey key, LicenseContext context, Guid productGuid, Assembly productAssembly, Type type, object component, bool allowExceptions)
            : base(context, productGuid, productAssembly, type, component, allowExceptions)
        {
            this.key = key;
        }

        public SignedLicenseKey Key
        {
            get { return key; }
        }
    }
}
