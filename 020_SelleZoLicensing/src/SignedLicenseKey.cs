namespace SelleZo.Licensing
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// The public key a signed license is verified against, read from its RSA key XML.
    /// </summary>
    public sealed class SignedLicenseKey : IDisposable
    {
        private RSA key;

        public SignedLicenseKey(string xmlString)
        {
            key = RSA.Create();
            key.FromXmlString(xmlString);
        }

        public AsymmetricAlgorithm Key
        {
            get { return key; }
        }

        public void Dispose()
        {
            key.Clear();
        }
    }
}
