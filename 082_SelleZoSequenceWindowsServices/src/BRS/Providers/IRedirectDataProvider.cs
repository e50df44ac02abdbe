using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Data provider interface.
	/// </summary>
	public interface IRedirectDataProvider : IDataProvider
	{
		/// <summary>
		/// Gets workflow instancess.
		/// </summary>
		IEnumerable<Int64> SelectWorkflowInstances(int numOfServices, int modValue, int pageSize,
			Int64 lastWorkflowInstanceId, DateTime lastRedirectDate, DateTime currentRedirectDate);

		/// <summary>
		/// Gets the last redirect date.
		/// </summary>
		DateTime GetLastRedirectAt(Guid instanceId);

		/// <summary>
		/// Updates the last redirect date.
		/// </summary>
		void UpdateLastRedirectAt(Guid instanceId, DateTime lastRedirectAt);
	}

	/// <summary>
	/// Internal counterpart of the redirect data provider, used for the enabled check only.
	/// </summary>
	internal interface IRedirectDataProviderInternal : IDataProvider
	{
		/// <summary>
		/// Checks whether redirection service is enabled in the DB.
		/// </summary>
		/// <returns></returns>
		bool CheckIfRedirectJobIsEnabled();
	}
}
