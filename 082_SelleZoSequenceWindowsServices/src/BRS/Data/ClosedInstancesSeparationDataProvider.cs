/*
 * Declares the data access for closed workflow instances: a paged query of their ids and a move of
 * one instance to the closed tables. Initialize builds the shared DataProvider that subclasses
 * reach through Provider, so it must run first.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.SqlClient;

namespace SelleZo.Sequence.WindowsServices.BRS.Data
{
	public abstract class ClosedInstancesSeparationDataProvider : Providers.IClosedInstancesSeparationDataProvider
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

		public abstract IEnumerable<Int64> GetClosedWorkflowInstances(Int32 numOfServices, Int32 modValue, Int32 pageSize);
		public abstract void MoveWorkflowInstanceToClosedTables(Int64 workflowInstanceId);
	}
}
