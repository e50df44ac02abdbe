using System;

using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Data Provider for Closed Recipient Breadcrumbs Cleaner.
	/// </summary>
	public interface IClosedRecipientBreadCrumbsCleanerDataProvider : IDataProvider
	{
		/// <summary>
		/// Deletes Closed Recipient Breadcrumbs.
		/// </summary>
		void DeleteClosedRecipientBreadCrumbs(int numOfServices, int modValue, DateTime fromDate, DateTime toDate);
	}
}
