using System;

namespace SelleZo.Licensing
{
	/// <summary>
	/// Represents a generic license validation error.
	/// </summary>
	public class LicenseValidationError
	{
		/// <summary>
		/// Both fields are set only in the constructor, so an instance never changes after it is
		/// created.
		/// </summary>
		string errorText;
        Exception exception;

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseValidationError"/> class.
		/// </summary>
		/// <param name="errorText">The error text.</param>
		public LicenseValidationError(string errorText) 
            : this(errorText, null)
		{
		}

        /// <summary>
        /// Initializes a new instance of the LicenseValidationError class.
        /// </summary>
        /// <param name="errorText">The error text.</param>
        /// <param name="exception">Inner exception.</param>
        public LicenseValidationError(string errorText, Exception exception)
        {
            // Neither argument is checked, so a null error text is stored as given.
            this.errorText = errorText;
            this.exception = exception;
        }

		/// <summary>
		/// Gets a descriptive error message.
		/// </summary>
		public string ErrorText
		{
			get	{ return errorText; }
		}

        /// <summary>
        /// Gets an exception that is associated with the error, if available.
        /// </summary>
        public Exception Exception
        {
            // Null when the error was created with the single-argument constructor.
            get { return exception; }
        }
	}
}
