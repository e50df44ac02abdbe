/*
 * Moves closed workflow instances into separate closed tables, one instance at a time. A page of
 * instance ids is read from the engine's data provider, which selects them using the service
 * count, mod value and page size. Each id is then moved in its own new transaction, so one failed
 * move does not roll back the others. Per-instance failures are logged, and deadlocks are logged
 * as warnings rather than errors. A failure before or during the id lookup is traced, logged and
 * swallowed, so the caller never sees an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Transactions;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.BRS.Providers;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{

	public class ClosedInstancesSeparator : IClosedInstancesSeparator
	{

		/// <summary>
		/// Lower bound for the transaction timeout: one hour.
		/// </summary>
		protected static TimeSpan defaultTimeout = new TimeSpan(1, 0, 0);

		public void SeparateClosedInstances(IWorkflowEngine engine, int numOfServices, int modValue, int pageSize, ref bool bAbort)
        {
			try
			{
				var dataProvider = engine.GetDataProvider<IClosedInstancesSeparationDataProvider>();
				IEnumerable<long> wfInstanceIds = dataProvider.GetClosedWorkflowInstances(numOfServices, modValue, pageSize);
				TimeSpan databaseCommandTimeout = TimeSpan.FromSeconds(ConfigUtil.GetDatabase().CommandTimeout);
				TransactionOptions transactionOption = new TransactionOptions
				{
					IsolationLevel = IsolationLevel.ReadCommitted,
					Timeout = databaseCommandTimeout > defaultTimeout ? databaseCommandTimeout : defaultTimeout
				};
				foreach (long id in wfInstanceIds)
				{
					try
					{
						// RequiresNew keeps each move in its own transaction, even if the caller
						// already has an ambient one.
						using (TransactionScope tScope = new TransactionScope(TransactionScopeOption.RequiresNew, transactionOption))
						{
							dataProvider.MoveWorkflowInstanceToClosedTables(id);
							tScope.Complete();
						}
					}
					catch(Exception ex)
					{
						string errMsg = string.Format("SEQUENCE Background Runtime Service.\nSeparating closed instances. Failed to move instance {0}.", id);
						// SQL Server error 1205 means this session was chosen as a deadlock
						// victim; that case is logged as a warning, and every other failure is
						// logged as an error.
						if (ex is SqlException && ((SqlException)ex).Number == 1205)
						{
                            DiagnosticUtility.Runtime.TraceWarning(errMsg, ex);
                            DiagnosticUtility.EventLog.LogWarning(errMsg, ex);
                        }
                        else
						{
                            DiagnosticUtility.Runtime.TraceErrorData(errMsg);
                            DiagnosticUtility.EventLog.LogError(errMsg, ex);
                        }                        
					}
				}
			}
			catch (Exception ex)
			{
				// Reached when the provider lookup, the id query or the configuration read fails;
				// nothing is moved in that case.
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nSeparating closed instances.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage,ex);
			}
		}
	}
}
