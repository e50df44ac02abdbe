using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
	/// <summary>
	/// Base for redirect data access. The check for whether the redirect job is enabled is
	/// reachable only through the internal interface.
	/// It is also the store of the workflow redirect job (068), whose contract has the same members.
	/// </summary>
	public abstract class RedirectDataProvider : Providers.IRedirectDataProvider, Providers.IRedirectDataProviderInternal,
		SelleZo.Sequence.Jobs.WorkflowRedirect.Data.IRedirectDataProvider
	{
		DataProvider provider;

		protected DataProvider Provider
		{
			get { return this.provider; }
		}

		public void Initialize(NameValueCollection config)
		{
			this.provider = DataProviderFactory.Create(config);
		}


		bool Providers.IRedirectDataProviderInternal.CheckIfRedirectJobIsEnabled()
		{
			return CheckIfRedirectJobIsEnabled();
		}

		/// <summary>
		/// Paging continues after lastWorkflowInstanceId, between the last redirect date and the
		/// current one.
		/// </summary>
		public abstract IEnumerable<Int64> SelectWorkflowInstances(Int32 numOfServices, Int32 modValue, Int32 pageSize, Int64 lastWorkflowInstanceId, DateTime lastRedirectDate, DateTime currentRedirectDate);
        public abstract DateTime GetLastRedirectAt(Guid instanceId);
		public abstract void UpdateLastRedirectAt(Guid instanceId, DateTime lastRedirectAt);

		internal abstract bool CheckIfRedirectJobIsEnabled();
	}
}
