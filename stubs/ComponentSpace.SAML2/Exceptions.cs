// Stands in for the exceptions of the SAML 2.0 library that part 057 calls (no registry serves it).
using System;

namespace ComponentSpace.SAML2.Exceptions
{
    public class SAMLException : Exception
    {
        public SAMLException(string message) : base(message) { }

        public SAMLException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SAMLSignatureException : SAMLException
    {
        public SAMLSignatureException(string message) : base(message) { }

        public SAMLSignatureException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SAMLEncryptionException : SAMLException
    {
        public SAMLEncryptionException(string message) : base(message) { }

        public SAMLEncryptionException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SAMLProtocolException : SAMLException
    {
        public SAMLProtocolException(string message) : base(message) { }

        public SAMLProtocolException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SAMLConfigurationException : SAMLException
    {
        public SAMLConfigurationException(string message) : base(message) { }

        public SAMLConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
