/*
 * Declares an update of late workflow status for a numOfServices/modValue pair. Initialize is
 * explicit, so callers must reach it through IDataProvider before any update.
 */
using System;
using System.Collections.Specialized;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
		public abstract class WorkflowLateStatusDataProvider : IWorkflowLateStatusDataProvider
		{
				private DataProvider provider;

				protected DataProvider Provider
				{
						get { return this.provider; }
				}

				void IDataProvider.Initialize(NameValueCollection config)
				{
						this.provider = DataProviderFactory.Create(config);
				}


				public abstract void UpdateWorkflowLateStatus(Int32 numOfServices, Int32 modValue);
		}
}
