using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.BRS.Providers
{
	/// <summary>
	/// Stuck sub workfloe activity executor data provider interface.
	/// </summary>
	public interface IStuckSubWorkflowActivityExecutorDataProvider : IDataProvider
	{
		/// <summary>
		/// Gets activity instance Ids.
		/// </summary>
		IEnumerable<Int64> GetActivityInstanceIds(int numOfServices, int modValue, int pageSize);
	}
}
