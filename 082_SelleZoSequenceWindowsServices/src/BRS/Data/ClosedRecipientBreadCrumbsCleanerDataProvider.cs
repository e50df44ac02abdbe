/*
 * Base class for data providers that delete closed recipient breadcrumbs. Initialize must run
 * first, because Provider stays null until then. Subclasses implement the deletion through
 * Provider for a date range.
 */
using System;
using SelleZo.Sequence.WindowsServices.BRS.Providers;
using SelleZo.Sequence.Data;
using System.Collections.Specialized;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
    public abstract class ClosedRecipientBreadCrumbsCleanerDataProvider : IClosedRecipientBreadCrumbsCleanerDataProvider
    {
        private DataProvider provider;

        protected DataProvider Provider
        {
            get { return provider; }
        }

        public void Initialize(NameValueCollection config)
        {
            // Each call builds a new provider from config and replaces the previous one.
            this.provider = DataProviderFactory.Create(config);
        }

        public abstract void DeleteClosedRecipientBreadCrumbs(int numOfServices, int modValue, DateTime fromDate, DateTime toDate);
    }
}
