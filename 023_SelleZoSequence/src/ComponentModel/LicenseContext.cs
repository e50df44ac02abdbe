using System;
using System.Collections;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// The values of a validated licence, as the host's ILicenseProvider hands them out. It only
	/// carries them: the host builds it after validating the licence.
	/// </summary>
	public sealed class LicenseContext
	{
		public LicenseContext(string productName, string issuedTo, DateTime expirationDate, IDictionary constraints, string productKey)
		{
			ProductName = productName;
			IssuedTo = issuedTo;
			ExpirationDate = expirationDate;
			Constraints = constraints;
			ProductKey = productKey;
		}

		public string ProductName { get; private set; }

		public string IssuedTo { get; private set; }

		/// <summary>
		/// DateTime.MaxValue when the licence does not expire.
		/// </summary>
		public DateTime ExpirationDate { get; private set; }

		/// <summary>
		/// The licensed limits by name (e.g. "users").
		/// </summary>
		public IDictionary Constraints { get; private set; }

		public string ProductKey { get; private set; }
	}
}
