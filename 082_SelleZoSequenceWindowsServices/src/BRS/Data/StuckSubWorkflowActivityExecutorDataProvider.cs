/*
 * Supplies paged activity instance ids for a numOfServices/modValue pair. Initialize builds the
 * DataProvider that subclasses use, so it must run before any query.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
    public abstract class StuckSubWorkflowActivityExecutorDataProvider : Providers.IStuckSubWorkflowActivityExecutorDataProvider
    {
        private DataProvider provider;
        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// The public interface member only forwards to the protected abstract method. Subclasses
        /// implement the query without it appearing on their public surface.
        /// </summary>
        IEnumerable<Int64> Providers.IStuckSubWorkflowActivityExecutorDataProvider.GetActivityInstanceIds(Int32 numOfServices, Int32 modValue, Int32 pageSize)
        {
            return GetActivityInstanceIds(numOfServices, modValue, pageSize);
        }

        protected abstract IEnumerable<Int64> GetActivityInstanceIds(Int32 numOfServices, Int32 modValue, Int32 pageSize);
    }
}
