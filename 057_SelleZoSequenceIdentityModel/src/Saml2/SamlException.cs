/*
 * Base exception for SAML handling, derived from ApplicationException; each constructor either
 * passes a message and optional inner exception to the base or takes serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.IdentityModel.Saml2
{
    public class SamlException : ApplicationException
    {
        public SamlException(string message) : base(message)
        {
        }

        public SamlException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public SamlException(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
