/*
 * A narrower SAML exception: because it derives from SamlException, handlers catching
 * SamlException also catch it, while callers can catch this type alone to handle it separately.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.IdentityModel.Saml2
{
    public class SamlSignatureException : SamlException
    {
        public SamlSignatureException(string message) : base(message)
        {
        }

        public SamlSignatureException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Hands serialization data to the SamlException serialization constructor rather than
        /// handling it here.
        /// </summary>
        public SamlSignatureException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
