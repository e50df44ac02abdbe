/*
 * Defines a licensing exception type whose constructors pass the message and inner exception to
 * the base Exception.
 */
using System;

namespace SelleZo.Licensing
{
    public class LicenseException : Exception
    {
        public LicenseException()
        { }

        public LicenseException(String message) : base(message)
        { }

        /// <summary>
        /// Keeps the underlying failure reachable through InnerException.
        /// </summary>
        public LicenseException(String message, Exception innerException) : base(message, innerException)
        { }
    }
}
