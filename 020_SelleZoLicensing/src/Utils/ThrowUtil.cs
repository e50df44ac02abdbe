namespace SelleZo.Licensing.Utils
{
    using System;
    using System.Collections;
    using System.Globalization;

    /// <summary>
    /// Creates and throws the exceptions of the licensing classes. In the license exception
    /// helpers the first Exception among the arguments becomes the inner exception and the other
    /// arguments fill the message format.
    /// </summary>
    internal static class ThrowUtil
    {
        public static void ThrowArgumentException(string paramName)
        {
            // A null message lets ArgumentException use its default text, with only the parameter
            // name set.
            throw new ArgumentException(null, paramName);
        }

        public static void ThrowArgumentNullException(string paramName)
        {
            throw new ArgumentNullException(paramName);
        }

        public static void ThrowArgumentOutOfRangeException(string message)
        {
            // The text becomes the message, and the parameter name is left null.
            throw new ArgumentOutOfRangeException(null, message);
        }

        public static void ThrowException(Exception exception)
        {
            // Throwing here sets the exception's stack trace to this point.
            throw exception;
        }

        public static LicenseException CreateLicenseException(string format, params object[] args)
        {
            Exception inner = null;
            ArrayList formatArgs = new ArrayList();
            foreach (object arg in args)
            {
                // Only the first Exception becomes the inner exception, and later ones are used as
                // format arguments; for example (format, "x", ex) gives inner ex and the single
                // format argument "x".
                if (inner == null && arg is Exception)
                    inner = (Exception)arg;
                else
                    formatArgs.Add(arg);
            }

            // With no format arguments the format is used as it is, so braces in it need no
            // escaping; with arguments it is formatted in the current culture.
            string message = formatArgs.Count == 0 ? format : String.Format(CultureInfo.CurrentCulture, format, formatArgs.ToArray());
            return new LicenseException(message, inner);
        }

        public static void ThrowLicenseException(string format, params object[] args)
        {
            throw CreateLicenseException(format, args);
        }

        /// <summary>
        /// Throws the same exception type as ThrowLicenseException.
        /// </summary>
        public static void ThrowLicenseFormatException(string format, params object[] args)
        {
            throw CreateLicenseException(format, args);
        }

        public static void ThrowLicenseValidationException(LicenseValidationError error)
        {
            // The error text becomes the message, and the error's exception becomes the inner one.
            throw new LicenseException(error.ErrorText, error.Exception);
        }
    }
}
