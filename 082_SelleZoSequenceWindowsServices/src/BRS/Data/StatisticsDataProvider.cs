/*
 * Declares a statistics calculation for one workflow statistic item. Initialize builds the
 * DataProvider that subclasses reach through Provider, so it must run first.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
	public abstract class StatisticsDataProvider : Providers.IStatisticsDataProvider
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

		public abstract void CalculateStatistics(WorkflowStatisticItem item);
	}
}
